/*
 * Adds a helper that applies a percentage update on the control's own thread. From another thread
 * it runs the given delegate through Invoke; otherwise it calls Init directly.
 */
namespace galroTia
{
    /// <summary>
    /// 进度条控件：TelroliaProcessBarNonetxt 加上跨线程调用
    /// </summary>
    public class TelroliaProcessBar : TelroliaControl.TelroliaProcessBarNonetxt
    {
        public delegate void InitDele(double pPercent);

        public void InitPercentMethod(InitDele temp, double pPercent)
        {
            if (this.InvokeRequired)
            {
                this.Invoke(temp, new object[] { pPercent });
            }
            else
            {
                Init(pPercent);
            }
        }
    }
}

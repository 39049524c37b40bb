using System.Windows.Forms;

namespace galroTia
{
    /// <summary>
    /// 只读文本框
    /// </summary>
    public class ReadOnlyTextBox : TextBox
    {
    }
}

/*
 * Starts the desktop app: it first hooks assembly resolution so missing assemblies can load from
 * resources embedded in this executable, then runs the welcome form.
 */
using System;
using System.Windows.Forms;
using System.Reflection;

namespace ObvoLio
{
    static class Program
    {
        private static ResolveEventHandler ResolveEmbeddedAssembly;
        /// <summary>
        /// 应用程序的主入口点。
        /// </summary>
        [STAThread]
        static void Main()
        {
            ResolveEmbeddedAssembly = (sender, args) =>
            {
                var dllName = "Interop_IWshRuntimeLibrary." + new AssemblyName(args.Name).Name + ".dll";
                using (var stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(dllName))
                {
                    // Returning null lets the runtime's normal resolution failure proceed.
                    if (stream == null)
                        return null;
                    byte[] buffer = new byte[stream.Length];
                    stream.Read(buffer, 0, buffer.Length);
                    return Assembly.Load(buffer);
                }
            };
            // Registered before the welcome form is built, so assemblies its code needs can be
            // found.
            AppDomain.CurrentDomain.AssemblyResolve += ResolveEmbeddedAssembly;


            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new ObvoLio.WelcomeForm());
        }
    }
}

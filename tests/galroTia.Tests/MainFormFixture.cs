using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;
using Xunit.Abstractions;

[assembly: CollectionBehavior(DisableTestParallelization = true)]
[assembly: TestCollectionOrderer("galroTia.Tests.MainFormFirst", "galroTia.Tests")]

namespace galroTia.Tests
{
    /// <summary>
    /// Starts one MainForm as Program does, on its own STA thread with a message loop, and waits
    /// until its Load has run. The form binds fixed ports, so every test that needs it shares it.
    /// </summary>
    public class MainFormFixture : IDisposable
    {
        public MainForm Form { get; private set; }
        private readonly Thread ui;

        public MainFormFixture()
        {
            // The local pane starts from the user's desktop folder, which must exist.
            System.IO.Directory.CreateDirectory(Environment.GetFolderPath(Environment.SpecialFolder.Desktop));
            ManualResetEvent loaded = new ManualResetEvent(false);
            ui = new Thread(() =>
            {
                Form = new MainForm("");
                Form.Load += (s, e) => loaded.Set();
                // Program reads the handle before Run. Under Mono, InvokeRequired stays false until
                // the handle is made, so a worker queued in Load would fill the window off this thread.
                IntPtr handle = Form.Handle;
                Application.Run(Form);
            });
            ui.SetApartmentState(ApartmentState.STA);
            ui.IsBackground = true;
            ui.Start();
            Assert.True(loaded.WaitOne(60000), "MainForm did not load");
        }

        public void Dispose()
        {
            Form.Invoke((Action)Application.ExitThread);
            ui.Join(10000);
            // The avatar server is a foreground thread that ends only with the process (Exit ends
            // it with Environment.Exit), so the runner could not exit while it waits.
            Get<Thread>("myHeadReturnThread")?.Abort();
            // The file receiver's loop waits in accept on 8889 and catches every exception. Mono's shutdown
            // aborts each thread once, and does not rethrow the abort at the end of that catch when the pool
            // thread caught an exception in a frame above the loop before: the loop waits in accept again and
            // the runner never exits. Stopped, the loop sleeps in its catch, where the abort ends it.
            Get<System.Net.Sockets.TcpListener>("tcplistener").Stop();
        }

        public T Get<T>(string name)
        {
            return (T)typeof(MainForm).GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).GetValue(Form);
        }

        /// <summary>Runs a MainForm method on the form's thread, as a click would.</summary>
        public object Call(string name, params object[] args)
        {
            MethodInfo method = typeof(MainForm).GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            return Form.Invoke((Func<object>)(() => method.Invoke(Form, args)));
        }

        /// <summary>Clicks a control as the mouse does: a check box toggles and raises Click.</summary>
        public static void Click(Control control)
        {
            typeof(Control).GetMethod("OnClick", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(control, new object[] { EventArgs.Empty });
        }

        /// <summary>Waits until the condition, read on the form's thread, holds.</summary>
        public bool WaitFor(Func<bool> condition, int milliseconds = 20000)
        {
            DateTime end = DateTime.Now.AddMilliseconds(milliseconds);
            while (DateTime.Now < end)
            {
                if ((bool)Form.Invoke(condition))
                {
                    return true;
                }
                Thread.Sleep(100);
            }
            return false;
        }
    }

    /// <summary>
    /// Runs the MainForm collection first; xunit orders collections at random. ExitTests' child is an
    /// X client: run before the fixture, it leaves Xvfb with no client, and Xvfb's reset can then refuse
    /// the fixture's form ("Could not open display").
    /// </summary>
    public class MainFormFirst : ITestCollectionOrderer
    {
        public IEnumerable<ITestCollection> OrderTestCollections(IEnumerable<ITestCollection> testCollections)
        {
            return testCollections.OrderBy(collection => collection.DisplayName != "MainForm");
        }
    }

    [CollectionDefinition("MainForm")]
    public class MainFormCollection : ICollectionFixture<MainFormFixture>
    {
    }

    [Collection("MainForm")]
    public class StartupTests
    {
        private readonly MainFormFixture app;

        public StartupTests(MainFormFixture app)
        {
            this.app = app;
        }

        [Fact]
        public void LoadBindsTheListenersAndFillsTheLocalList()
        {
            Assert.Equal(8889, ((System.Net.IPEndPoint)app.Get<System.Net.Sockets.TcpListener>("tcplistener").LocalEndpoint).Port);
            Assert.Equal(8890, ((System.Net.IPEndPoint)app.Get<System.Net.Sockets.TcpListener>("headtcplistener").LocalEndpoint).Port);
            ListView files = app.Get<ListView>("FilesView");
            Assert.True(app.WaitFor(() => files.Items.Count > 0), "the local list stayed empty");
        }
    }
}

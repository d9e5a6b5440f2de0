/*
 * Starts the desktop program for a test on its own STA thread. It first writes client settings
 * that point the program at the test's ServiceHost control port. The constructor blocks until the
 * main window is shown or startup throws. UI and UI<T> marshal calls onto that thread through
 * Invoke, so any access to controls goes through them. Dispose closes the window and joins the
 * thread.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using DF307c;
using Gallalin.NFC.Client;
using GALVONOR.WP;

namespace NFC.Tests
{
    /// <summary>
    /// The desktop program as its start makes it, on a UI thread of its own under Xvfb, its client
    /// item set (by its own settings code) to a worker of the test.
    /// </summary>
    public class DesktopHost : IDisposable
    {
        public ServiceHost Service;
        public wGALVONOR W;
        Thread ui;

        /// <summary>
        /// The settings file is deleted and rewritten before Program.Start runs, so the program
        /// reads this server, port, user and password instead of values an earlier test saved.
        /// </summary>
        public DesktopHost(ServiceHost inService, string inPassword = "adm1n")
        {
            Service = inService;
            DFNFCclient settings = new DFNFCclient();
            System.IO.File.Delete(settings.m_SettingsFile);
            settings.m_WPComm.server = "127.0.0.1";
            settings.m_WPComm.server_port = Service.CtrlPort;
            settings.m_WPComm.user = "admin";
            settings.m_WPComm.password = inPassword;
            settings.SaveSettings();

            ManualResetEvent shown = new ManualResetEvent(false);
            Exception failed = null;
            // A startup exception is captured and also sets shown. The waiting constructor then
            // wakes at once and throws it as the inner exception instead of waiting the full 60
            // seconds.
            ui = new Thread(() =>
            {
                try
                {
                    W = Program.Start();
                    W.Shown += (s, e) => shown.Set();
                    Application.Run(W);
                }
                catch (Exception ex) { failed = ex; shown.Set(); }
            });
            // Windows Forms needs a single-threaded apartment on the thread that runs the message
            // loop.
            ui.SetApartmentState(ApartmentState.STA);
            ui.Start();
            if (!shown.WaitOne(60000) || failed != null)
                throw new Exception("the desktop did not start", failed);
        }

        public T UI<T>(Func<T> inFunc) { return (T)W.Invoke(inFunc); }
        public void UI(Action inAction) { W.Invoke(inAction); }

        public dfWPlace WPlace { get { return W.WPlace; } }
        /// <summary>
        /// Single throws unless exactly one client item exists, and both Client and Item&lt;T&gt;
        /// depend on that.
        /// </summary>
        public DFNFCclient Client { get { return (DFNFCclient)WPlace.Items.Single(i => i is DFNFCclient); } }
        public T Item<T>() where T : dfItem { return (T)Client.Items.Single(i => i is T); }

        /// <summary>Selects the item's node and double-clicks it, as the user does.</summary>
        public void DoubleClick(dfItem inItem)
        {
            UI(() =>
            {
                W.tv1.SelectedNode = inItem.TNode;
                // OnNodeMouseDoubleClick is protected, so it is invoked by reflection to raise the
                // same event a real double-click would.
                typeof(TreeView).GetMethod("OnNodeMouseDoubleClick", BindingFlags.NonPublic | BindingFlags.Instance)
                    .Invoke(W.tv1, new object[] { new TreeNodeMouseClickEventArgs(inItem.TNode, MouseButtons.Left, 2, 0, 0) });
            });
        }

        public void Dispose()
        {
            // Close is tried through Invoke and any failure is ignored, as when the window is
            // already gone. The join waits up to 20 seconds and does not fail if the thread is
            // still running after that.
            try { UI(() => W.Close()); } catch (Exception) { }
            ui.Join(20000);
        }
    }
}

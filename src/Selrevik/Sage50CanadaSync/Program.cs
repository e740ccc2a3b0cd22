using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using HaloAccountsIntegrator.Model;

namespace Selrevik.Sage50CanadaSync
{
    static class Program
    {
        /// <summary>
        /// True for an automatic run (argument "auto"): no window, the export passes, then exit.
        /// </summary>
        public static bool _auto;

        [STAThread]
        static void Main(string[] args)
        {
            _auto = args.Contains("auto", StringComparer.OrdinalIgnoreCase);
            Application.EnableVisualStyles();
            SyncSage50UK form = CreateForm();
            if (_auto)
            {
                // No message loop runs without the window, so continuations must not be posted to
                // the window's synchronization context.
                SynchronizationContext.SetSynchronizationContext(null);
                RunAuto(form).GetAwaiter().GetResult();
                return;
            }
            Application.Run(form);
        }

        /// <summary>
        /// Reads the settings into the service-desk instance and a new window.
        /// </summary>
        internal static SyncSage50UK CreateForm()
        {
            Utility.haloInstance = new HaloInstance
            {
                instanceUrl = Utility.GetINI("HaloInstanceURL"),
                clientID = Utility.GetINI("HaloClientID"),
                secret = Utility.GetINI("HaloSecret"),
            };
            return new SyncSage50UK
            {
                sageUsername = Utility.GetINISageUsername(),
                sagePassword = Utility.SagePassword,
                sageDatapath = Utility.GetINISageDatapath(),
            };
        }

        private static async Task RunAuto(SyncSage50UK form)
        {
            await form.loadAuto();
            // loadAuto closes (and so disposes) the window when it cannot connect.
            if (form.IsDisposed)
            {
                return;
            }
            await form.checkCustomers(false, true, false);
            await form.checkItems(false, true, false);
            Utility.WriteLog("Automatic run finished");
        }
    }
}

/*
 * Starts the updater: it builds the shared Info, then allows only one running instance per product
 * name, and hands control to the device application context. Command-line arguments go to that
 * context, and the first one is logged.
 */
using System;
using System.Threading;
using System.Windows.Forms;

namespace HammerHeadV3XCustomerFWU
{
    internal static class Program
    {
        [STAThread]
        private static void Main(string[] args)
        {
            // This must come first, because CheckFirstInstance builds the mutex name from
            // Info.product_name.
            MelriZa.Common.Info = new MelriZa.Info();
            if (!CheckFirstInstance())
            {
                // A second launch for the same product exits before any UI or message loop starts.
                return;
            }
            if (args.Length != 0)
            {
                // Only the first argument is logged, but the whole array is passed on below.
                MelriZa.Common._logger.Info(string.Format("Enter Main... Received parameter: {0}..", args[0]));
            }
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            // The message loop is run with an application context rather than a form, so it lasts
            // until that context exits.
            Application.Run(new MelriZa.appContextDevice(args));
        }
        private static bool CheckFirstInstance()
        {
            MelriZa.Common._logger.Info("CheckFirstInstance start...");
            bool createdNew;
            string deviceName = MelriZa.Common.Info.product_name;
            MelriZa.Common._logger.Info("deviceName is " + deviceName);
            string mutexName = $"Ixtelin{deviceName}DeviceUpdater";
            // Initially owned. createdNew is false when another process already holds the name,
            // e.g. "IxtelinXDeviceUpdater" for product "X". The static field keeps the mutex
            // referenced.
            deviceMutex = new Mutex(true, mutexName, out createdNew);
            return createdNew;
        }
        private static Mutex deviceMutex;
    }
}

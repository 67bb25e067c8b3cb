using System.Drawing;
using System.IO;
using System.Windows.Forms;
using log4net;
using log4net.Appender;
using log4net.Config;
using log4net.Layout;

namespace MelriZa
{
    /// <summary>
    /// State shared by the updater's pages: the product data, the log, the theme colours and
    /// layout spacing, and the page to show after the current one closes.
    /// </summary>
    public static class Common
    {
        public static Info Info;

        /// <summary>
        /// Writes FWUpdater.log beside the executable.
        /// </summary>
        public static readonly ILog _logger = CreateLogger();

        public static bool fordummy = false;

        public static Color greendarktheme = Color.FromArgb(68, 214, 44);
        public static Color lightgray = Color.LightGray;
        public static Color btnfontcolor = Color.White;

        /// <summary>
        /// Pixels kept free right of the header, up to where the close box sits (720 - 671).
        /// </summary>
        public static int logowidth = 49;
        /// <summary>
        /// Gap below the buttons (600 - 28 - 540) and between them (604 - 491 - 90).
        /// </summary>
        public static int hspacebtnbottom = 32;
        public static int wspacebutton = 23;

        public static PageIndex NextPage = PageIndex.FormUpdater;

        private static ILog CreateLogger()
        {
            FileAppender appender = new FileAppender();
            appender.File = Path.Combine(Path.GetDirectoryName(Application.ExecutablePath), "FWUpdater.log");
            appender.AppendToFile = true;
            appender.Layout = new PatternLayout("%date [%thread] %-5level %message%newline");
            appender.ActivateOptions();
            BasicConfigurator.Configure(LogManager.GetRepository(typeof(Common).Assembly), appender);
            return LogManager.GetLogger(typeof(Common));
        }
    }
}

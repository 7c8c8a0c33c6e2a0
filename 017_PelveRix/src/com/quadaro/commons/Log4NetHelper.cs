using System.IO;
using log4net;
using log4net.Config;

namespace com.quadaro.commons
{
    /// <summary>
    /// The one log4net logger that every part writes to, and its configuration from a file.
    /// </summary>
    public static class Log4NetHelper
    {
        public static ILog LogInstance { get; } = LogManager.GetLogger(typeof(Log4NetHelper));

        /// <summary>
        /// Configures log4net from baseDir\fileName and reloads it when that file changes.
        /// </summary>
        public static void ConfigureFromFile(string baseDir, string fileName)
        {
            XmlConfigurator.ConfigureAndWatch(new FileInfo(Path.Combine(baseDir, fileName)));
        }
    }
}

using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using PelveRix;
using System.Xml.Linq;
using System.Diagnostics;


namespace BribeRo.commonutils
{
    /// <summary>
    /// Builds folder paths under the agent folder as root, session, item, then version, each
    /// segment decorated by GeneralUtils.
    /// </summary>
    public class DirectoryUtil
    {
        // Error message when no session id is defined.
        private const String STR_SessionIsMissing = "Session is missing";
        protected const String rootDirectory = "Strategy Network";
        protected const String itemsDirectory = "Items";
        protected const String cacheDirectory = "Cache";
        protected const String logDirectory = "Log";

        public const String targetSession = "Session";
        public const String targetCache = "Cache";
        public const String targetLog = "Log";
        /// <summary>
        /// Backslash separator makes this a Windows-only relative path under the agent folder.
        /// </summary>
        public const String targetTransactions = @"Cache\Transactions";

        // Programs folder in install folder
        private static String m_ProgramDirectory = null;
        // Logs folder in install folder
        private static String m_LogDirectory = null;

        /// <summary>
        ///     Returns the Program directory name in QuadaRo installation
        /// </summary>
        /// <returns></returns>
        public static String getProgramDirectory()
        {
            // Lazily cached without locking; concurrent first calls may each compute the path, but
            // always to the same value.
            if (m_ProgramDirectory == null)
            {
                m_ProgramDirectory = Path.Combine(GeneralUtils.GetInstallDirectory(), "Program");
            }
            return m_ProgramDirectory;
        }

        /// <summary>
        ///     Returns the Logs directory in QuadaRo installation
        /// </summary>
        /// <returns></returns>
        public static String getLogDirectory()
        {
            // no need to do all the logic if we did it once
            if (m_LogDirectory == null)
            {
                // Cached after the first call, so a change to the install folder later in the
                // process is not picked up.
                m_LogDirectory = Path.Combine(GeneralUtils.GetInstallDirectory(), "Logs");
            }
            return m_LogDirectory;
        }

        /// <summary>
        ///     Builds the directory of the session given the target and the sessionID
        /// </summary>
        /// <param name="target">Cache or Session</param>
        /// <param name="sessionID">ID of the session</param>
        /// <returns></returns>
        public static String getSessionDirectory(String target, int sessionID)
        {
            // Zero and negative IDs mean no session was set, so building a path for them is
            // refused rather than producing a shared folder.
            if (sessionID <= 0)
            {
                throw new CriticalException(STR_SessionIsMissing);
            }
            // Example: target "Session" and ID 42 give the session root joined with the decorated
            // form of "42".
            return Path.Combine(GetTargetRoot(target), GeneralUtils.CreateDecoratedPathNameEx(sessionID.ToString()));
        }



        /// <summary>
        ///     Returns the directory of the Item inside this sesion
        /// </summary>
        /// <param name="target">target, cache or session</param>
        /// <param name="sessionID">SessionID</param>
        /// <param name="itemname">item name</param>
        /// <returns></returns>
        public static String getItemDirectory(String target, int sessionID, String itemname)
        {
            // Inherits the session check, so an invalid session ID throws here too.
            return Path.Combine(getSessionDirectory(target, sessionID), GeneralUtils.CreateDecoratedPathNameEx(itemname));
        }



        /// <summary>
        /// Returns the directory of a specific version of an item within that session directory path.
        /// </summary>
        /// <param name="target">target, cache or session</param>
        /// <param name="sessionID">SessionID</param>
        /// <param name="itemname">item name</param>
        /// <param name="version">version</param>
        /// <returns></returns>
        public static String getVersionDirectory(String target, int sessionID, String itemname, String version)
        {
            // Full path is agent folder, decorated target, session, item, then version, in that
            // order.
            return Path.Combine(getItemDirectory(target, sessionID, itemname), GeneralUtils.CreateDecoratedPathNameEx(version));
        }

        /// <summary>
        ///     Returns the agent directory inside the QuadaRo installation folder.
        ///     Creates the directory if it does not exist.
        /// </summary>
        /// <returns></returns>
        private static String GetAgentDirectory()
        {
            // Unlike the program and log folders this is not cached, and the existence check runs
            // on every call.
            String agentFolder = Path.Combine(GeneralUtils.GetInstallDirectory(), "TSSN");
            if (!Directory.Exists(agentFolder))
            {
                Directory.CreateDirectory(agentFolder);
            }
            return agentFolder;
        }

        /// <summary>
        ///     gets the root directory for the target given
        ///     Session for SessionItems
        ///     Logs for Logs
        ///     Cache for Cache values
        ///     nothing equals to AgentDirectory.
        /// </summary>
        /// <param name="target"></param>
        /// <returns></returns>
        public static String GetTargetRoot(String target)
        {
            // Session and Cache names are decorated while Log is used as is, so the log folder
            // name is literal.
            switch (target)
            {
                case targetSession:
                    return Path.Combine(GetAgentDirectory(), GeneralUtils.CreateDecoratedPathName(targetSession));
                case targetCache:
                    return Path.Combine(GetAgentDirectory(), GeneralUtils.CreateDecoratedPathName(targetCache));
                case targetLog:
                    return Path.Combine(GetAgentDirectory(), logDirectory);
                default:
                    // Any unknown target, including null, falls back to the agent folder itself
                    // rather than throwing.
                    return GetAgentDirectory();
            }
        }
    }

    public class CommonUtils
    {


        /// <summary>
        ///     Define here the actual version number of the service to update.
        /// </summary>
        public const int CurrentVersion = 1;

        /// <summary>
        ///     Actual service display name
        /// </summary>
        public const string ServiceAppName = "QuanoNiaForms";

        /// <summary>
        ///     Gets the folder where the old version of the service is running.
        ///     Params: none
        /// </summary>
        private static string m_ServiceFolder = null;
        /// <summary>
        /// An empty cached value is recomputed, unlike the null-only checks in DirectoryUtil.
        /// </summary>
        public static string ServiceFolder
        {
            get
            {
                if (String.IsNullOrEmpty(m_ServiceFolder))
                {
                    m_ServiceFolder = Path.Combine(GeneralUtils.GetInstallDirectory(), "Program");
                }
                return m_ServiceFolder;
            }
        }

        /// <summary>
        /// Generates the signature of an assembly for subscription purposes.
        /// Can be used to process subscriptions.
        /// </summary>
        /// <param name="component"></param>
        /// <returns></returns>
        public static String getComponentSignature(datacontracts.subscriptions.Component component)
        {
            // Example: name "Alpha" with type 3 gives "Alpha|3"; a name containing '|' can make
            // two signatures collide.
            return component.Name + '|' + component.Type;
        }

        /// <summary>
        /// Modifies the logging file a bit before it is loaded so it saves log files in
        /// a proper directory.
        /// </summary>
        /// <param name="filename"></param>
        private static void fixLogFile(String filename)
        {
            // the directory of the program base
            String baseDir = DirectoryUtil.getProgramDirectory();
            // Reads and rewrites the log4net config in place in the program folder, before log4net
            // loads it.
            String mainLogLocation = Path.Combine(baseDir, filename);
            // if the file exists in this location, continue
            if (File.Exists(mainLogLocation))
            {
                XDocument logFile = XDocument.Load(mainLogLocation);
                XElement logfileRoot = logFile.Root;
                // look up the rolling file appender
                IEnumerable<XElement> appenders = logfileRoot.Elements("appender");
                // SingleOrDefault throws if two appenders share this name, and returns null if
                // none does, so the file is then left as it is.
                XElement rollingFileAppender = (from e in appenders where (string)e.Attribute("name") == "RollingFileAppender" select e).SingleOrDefault();
                if (rollingFileAppender == null) return;
                XElement file = rollingFileAppender.Element("file");
                String logFileConfigValue = file.Attribute("value").Value;
                // A relative value is resolved against the current working directory, which
                // affects the comparison below.
                FileInfo info = new FileInfo(logFileConfigValue);
                String pathToLogFiles = DirectoryUtil.getLogDirectory();
                // if our log file is not deep in the QuadaRo log directory
                if (!info.DirectoryName.Equals(pathToLogFiles))
                {
                    // Keeps only the file name and moves it into the logs folder; example:
                    // "C:\old\agent.log" becomes the logs folder plus "agent.log".
                    String fixedLogFilename = Path.Combine(pathToLogFiles, info.Name);
                    file.SetAttributeValue("value", fixedLogFilename);
                    logFile.Save(mainLogLocation);
                }
            }
        }

        /// <summary>
        ///     Loads the log file given the filename.
        ///     Params: filename: the Log file
        /// </summary>
        /// <param name="filename"></param>
        public static void configureLog4Net(String filename)
        {
            try
            {
                // Must run before ConfigureFromFile so log4net reads the rewritten path.
                fixLogFile(filename);
                String baseDir = DirectoryUtil.getProgramDirectory();

                com.quadaro.commons.Log4NetHelper.ConfigureFromFile(baseDir, filename);

                com.quadaro.commons.Log4NetHelper.LogInstance.Debug("Logger loaded");
            }
            catch (Exception e)
            {
                // Failures are only logged; callers get no exception, and if configuration failed
                // this log call may itself go nowhere.
                com.quadaro.commons.Log4NetHelper.LogInstance.Error(e.Message, e);
            }

        }

    }

}

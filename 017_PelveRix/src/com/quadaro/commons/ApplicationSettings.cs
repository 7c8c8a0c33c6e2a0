using System.Configuration;

namespace com.quadaro.commons
{
    public static class ApplicationSettings
    {
        /// <summary>
        /// The value of the program's appSettings entry with this key, or null when there is none.
        /// </summary>
        public static string getApplicationSetting(string key)
        {
            return ConfigurationManager.AppSettings[key];
        }
    }
}

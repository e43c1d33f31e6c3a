using System;
using System.Configuration;
using System.IO;

namespace Common.GlobalProperties
{
    /// <summary>
    /// Server settings, read once from App.config; a missing key takes its default on this machine.
    /// </summary>
    public class GlobalServerProperty
    {
        private static readonly GlobalServerProperty _instance = new GlobalServerProperty();

        public static GlobalServerProperty Instance() => _instance;

        private GlobalServerProperty()
        {
            ConnectionString = setting("ConnectionString", "Host=127.0.0.1;Port=5432;Database=server;Username=postgres;Password=postgres");
            StartTimeMaintenance = TimeSpan.Parse(setting("StartTimeMaintenance", "02:00"));
            StopTimeMaintenance = TimeSpan.Parse(setting("StopTimeMaintenance", "04:00"));
            DataFolder = setting("DataFolder", Path.Combine(AppContext.BaseDirectory, "Data"));
            SmtpHost = setting("SmtpHost", "127.0.0.1");
            SmtpPort = int.Parse(setting("SmtpPort", "25"));
            SmtpSender = setting("SmtpSender", "server@localhost");
        }

        private static string setting(string key, string defaultValue)
        {
            var value = ConfigurationManager.AppSettings[key];
            return string.IsNullOrEmpty(value) ? defaultValue : value;
        }

        public string ConnectionString { get; set; }

        public TimeSpan StartTimeMaintenance { get; set; }

        public TimeSpan StopTimeMaintenance { get; set; }

        /// <summary>
        /// Raised while the daily index maintenance is about to run.
        /// </summary>
        public bool InMaintenance { get; set; }

        /// <summary>
        /// The server's data folder, which holds Commands/ and Sell/.
        /// </summary>
        public string DataFolder { get; set; }

        public string SmtpHost { get; set; }

        public int SmtpPort { get; set; }

        public string SmtpSender { get; set; }
    }
}

using NLog;
using NLog.Config;
using NLog.Targets;

namespace MileRex.Model.Shared.Helpers
{
    public static class NLogHelper
    {
        /// <summary>
        /// Every level of every logger goes to the file folder\name.log.
        /// </summary>
        public static void InitLogger(string folder, string name)
        {
            var configuration = new LoggingConfiguration();
            configuration.AddRuleForAllLevels(new FileTarget("file")
            {
                FileName = Path.Combine(folder, name + ".log"),
                Layout = "${longdate} ${level:uppercase=true} ${logger} ${message} ${exception:format=tostring}"
            });
            LogManager.Configuration = configuration;
        }
    }
}

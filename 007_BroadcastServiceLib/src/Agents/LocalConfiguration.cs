using System.Configuration;

namespace BroadcastServiceLib.Agents
{
    /// <summary>
    /// Agent periods read from the host's appSettings on every access, so a changed config takes effect without a restart.
    /// </summary>
    public class LocalConfiguration
    {
        public int NotificationAgentPeriodInSec => Read(nameof(NotificationAgentPeriodInSec), 60);
        public int MailingAgentPeriodInSec => Read(nameof(MailingAgentPeriodInSec), 30);

        private static int Read(string key, int defaultValue)
        {
            ConfigurationManager.RefreshSection("appSettings");
            return int.TryParse(ConfigurationManager.AppSettings[key], out var value) ? value : defaultValue;
        }
    }
}

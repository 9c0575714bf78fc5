/*
 * Lists the settings categories, one value for each service or area.
 */
namespace DaltaVel.Models
{
    
    public enum SettingsType
    {
        MailServer,
        API,
        MailChimp,
        SMSService,
        Users,
    }
}

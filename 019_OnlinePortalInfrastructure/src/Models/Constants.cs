/*
 * Holds the host's default TZDB time zone id, read once when the type initializes.
 */
using NodaTime;

namespace OnlinePortalInfrastructure.Models
{
	public static class Constants
	{
		public static readonly string CurrTimeZone = DateTimeZoneProviders.Tzdb.GetSystemDefault().Id;
	}
}

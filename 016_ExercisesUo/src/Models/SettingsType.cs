/*
 * Settings categories, numbered from zero in declaration order.
 */
namespace Exercises.Uo.Models
{
	public enum SettingsType
	{
		API, Users, Trial
	}
}

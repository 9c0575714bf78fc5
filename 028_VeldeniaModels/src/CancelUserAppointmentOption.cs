/*
 * Derives from UserAppointmentOption and adds or overrides no member, so it behaves the same under
 * a separate type.
 */
namespace Veldenia.Models
{
	public class CancelUserAppointmentOption : UserAppointmentOption
	{
	}
}

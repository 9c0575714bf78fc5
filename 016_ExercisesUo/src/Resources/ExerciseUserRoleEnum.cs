/*
 * User roles, with None as zero and so the default value.
 */
namespace Exercises.Uo.Resources
{
	public enum ExerciseUserRoleEnum
	{
        None = 0,
		Reception = 1,
		Provider = 2,
		OfficeAdmin = 3,
		sa = 4,
	}
}

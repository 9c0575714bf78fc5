/*
 * Privileges the module grants, numbered explicitly from one upward.
 */
namespace Exercises.Uo.Resources
{
	public enum ExercisePrivilegeEnum
	{
		SearchAndPreviewPrograms = 1,
		CreatePrograms = 2,
		ManageModuleUsers = 3,
        ConfigureConnection = 4,
	}
}

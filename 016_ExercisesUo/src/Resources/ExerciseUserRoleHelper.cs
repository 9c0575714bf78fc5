/*
 * Maps each user role to the privileges it grants, in a table filled once by the static
 * constructor. Each role's array holds every privilege of the previous role plus one more. Access
 * therefore grows from None, with an empty array, to the final entry, which holds all four
 * ExercisePrivilegeEnum values.
 */
using System.Collections.Generic;

namespace Exercises.Uo.Resources
{
	public static class ExerciseUserRoleHelper
	{

        /// <summary>
        /// The field is readonly but the dictionary is not, so entries can still change. All five
        /// declared roles have entries, and the indexer throws KeyNotFoundException for any other
        /// value.
        /// </summary>
        public static readonly Dictionary<ExerciseUserRoleEnum, ExercisePrivilegeEnum[]> UserRolePrivileges;
        static ExerciseUserRoleHelper()
        {
            UserRolePrivileges = new Dictionary<ExerciseUserRoleEnum, ExercisePrivilegeEnum[]>();
            // An empty array lets lookups for None return zero privileges rather than fail on a
            // missing key.
            UserRolePrivileges.Add(ExerciseUserRoleEnum.None, new ExercisePrivilegeEnum[0]);
            UserRolePrivileges.Add(ExerciseUserRoleEnum.Reception, new[] { ExercisePrivilegeEnum.SearchAndPreviewPrograms });
            UserRolePrivileges.Add(ExerciseUserRoleEnum.Provider, new[] { ExercisePrivilegeEnum.SearchAndPreviewPrograms,
                                                                        ExercisePrivilegeEnum.CreatePrograms});
            UserRolePrivileges.Add(ExerciseUserRoleEnum.OfficeAdmin, new[] { ExercisePrivilegeEnum.SearchAndPreviewPrograms,
                                                                        ExercisePrivilegeEnum.CreatePrograms,
                                                                        ExercisePrivilegeEnum.ManageModuleUsers});
            UserRolePrivileges.Add(ExerciseUserRoleEnum.sa, new[] { ExercisePrivilegeEnum.SearchAndPreviewPrograms,
                                                                            ExercisePrivilegeEnum.CreatePrograms,
                                                                            ExercisePrivilegeEnum.ManageModuleUsers,
                                                                            ExercisePrivilegeEnum.ConfigureConnection });
        }
	}
}

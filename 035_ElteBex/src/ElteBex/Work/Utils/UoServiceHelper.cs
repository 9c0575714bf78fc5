using System;
using System.Collections.Generic;
using System.Linq;
using ElteBex.Api;
using Microsoft.Win32;

namespace ElteBex.Work.Utils
{
    public static class UoServiceHelper
    {
        /// <summary>
        /// The services of the current release, which are handled by name.
        /// </summary>
        private static readonly string[] CurrentServices = { "UOServer", "Universal Office Service", "Universal Office Updater" };

        /// <summary>
        /// Services left by earlier releases: every other service whose program lies in the
        /// product folder.
        /// </summary>
        public static IEnumerable<string> OldServices
        {
            get
            {
                using (var services = Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Services"))
                {
                    if (services == null) return new string[0];
                    return services.GetSubKeyNames()
                        .Where(name => !CurrentServices.Contains(name, StringComparer.OrdinalIgnoreCase) && InProductFolder(services, name))
                        .ToArray();
                }
            }
        }

        private static bool InProductFolder(RegistryKey services, string name)
        {
            using (var service = services.OpenSubKey(name))
            {
                var imagePath = service?.GetValue("ImagePath") as string;
                return imagePath != null && imagePath.Trim('"', ' ').StartsWith(Constants.UniversalCprPath, StringComparison.OrdinalIgnoreCase);
            }
        }
    }
}

/*
 * Runs UninstallRunner on a script with one desktop icon and one firewall program, then checks the
 * result, the reported step names and the error list. A shortcut with the icon's exact name is
 * removed, while one whose longer name starts the same way stays. A program file that does not
 * exist is reported as an error without making the run fail.
 */
using System;
using System.Collections.Generic;
using System.IO;
using ElteBex.Api.Install;
using ElteBex.Uninstall;
using Xunit;

namespace Uninstall.Tests
{
    public class UninstallRunnerTests
    {
        [Fact]
        public void WorkstationUninstallRemovesShortcutsAndReportsMissingPrograms()
        {
            var desktop = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);
            // The desktop folder may not exist yet; this flag makes cleanup delete the folder only
            // if the test created it.
            var madeDesktop = !Directory.Exists(desktop);
            var name = "UO Scheduler " + Guid.NewGuid().ToString("N");
            Directory.CreateDirectory(desktop);
            // Empty .lnk files are enough, because the test only checks whether each file is still
            // there.
            File.WriteAllText(Path.Combine(desktop, name + ".lnk"), "");
            File.WriteAllText(Path.Combine(desktop, name + " other.lnk"), "");
            try
            {
                var script = new MainScript();
                script.Icons.Add(new IconInfo { Desktop = name });
                script.Firewall.AllowedPrograms.Add(new AllowedProgram { Name = "Service", Program = "Missing.exe" });
                var errors = new List<string>();
                var steps = new List<string>();

                var result = new UninstallRunner().RunUninstall(script, false, (s, m) => steps.Add(s), null, errors, out var needReboot);

                Assert.True(result);
                Assert.False(needReboot);
                Assert.False(File.Exists(Path.Combine(desktop, name + ".lnk")));
                Assert.True(File.Exists(Path.Combine(desktop, name + " other.lnk")));
                Assert.Contains(errors, e => e.Contains("Missing.exe"));
                Assert.Equal(new[] { "Icon settings", "Firewall settings", "Assemblies de-registration" }, steps);
            }
            finally
            {
                File.Delete(Path.Combine(desktop, name + ".lnk"));
                File.Delete(Path.Combine(desktop, name + " other.lnk"));
                if (madeDesktop) Directory.Delete(desktop, true);
            }
        }
    }
}

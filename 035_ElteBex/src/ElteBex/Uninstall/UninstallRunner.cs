/*
 * Runs the uninstall steps and reports progress through the step and log callbacks given to
 * RunUninstall. For a server install it first stops the legacy services listed by UoServiceHelper
 * and three named services, and remembers each one it finds. It then deletes a desktop shortcut.
 * When a MainScript is given, it also removes the program menu, desktop icons, firewall ports and
 * allowed programs, and the COM, RegAsm and GAC registrations the script lists. Last, again only
 * for a server install, it uninstalls the services remembered earlier. Only a failure to stop
 * services aborts the run; other failures go to the caller's error list.
 */
using System;
using System.Collections.Generic;
using System.EnterpriseServices.Internal;
using System.IO;
using System.Linq;
using ElteBex.Api;
using ElteBex.Api.Install;
using ElteBex.Api.Utils;
using ElteBex.Api.Visual;
using ElteBex.Work.Utils;

namespace ElteBex.Uninstall
{
    public class UninstallRunner
    {
        private ElteBex.Api.Install.MainScript _mainScript = null;
        /// <summary>
        /// Old service names found while stopping services; RemoveOldServices uninstalls exactly
        /// these.
        /// </summary>
        private readonly List<string> _foundedOldServices = new List<string>();
        /// <summary>
        /// Filled by StopUoService with each named service that exists, whether it was running or
        /// not; RemoveServices uninstalls these.
        /// </summary>
        private readonly List<string> _foundedServices = new List<string>();
        /// <summary>
        /// Set by RunUninstall so the helper methods can report progress; every call uses ?.Invoke,
        /// so null callbacks are allowed.
        /// </summary>
        private ElteBex.Api.Visual.Delegates.UpdateStepInfo _cbStepInfo = null;
        private ElteBex.Api.Visual.Delegates.Add2Log _cbAdd2Log = null;

        /// <summary>
        /// Returns false with error set when the status query reports an error or the stop fails. A
        /// NotFound service is neither an error nor recorded. A found service is recorded even if
        /// it is already stopped, and is stopped only when it is not. On success error is reset to
        /// empty.
        /// </summary>
        private bool StopUoService(string name, out string error)
        {
            var status = ServiceHelper.GetServiceStatus(name, out error);
            if (!string.IsNullOrEmpty(error))
            {
                return false;
            }

            if (status != ServiceState.NotFound)
            {
                _foundedServices.Add(name);
                if (status != ServiceState.Stopped)
                {
                    _cbAdd2Log?.Invoke($"  {name}", false);
                    if (!ServiceHelper.StopService(name, false, out error))
                    {
                        // If the helper's error is empty, only the prefix remains, such as "Can`t
                        // stop service UOServer"; otherwise ": " and the message are added.
                        error = $"Can`t stop service {name}{(string.IsNullOrEmpty(error) ? string.Empty : $": {error}")}";
                        return false;
                    }
                }
                else
                {
                    if (!string.IsNullOrEmpty(error))
                    {
                        return false;
                    }
                }
            }

            error = string.Empty;
            return true;
        }
        /// <summary>
        /// Keeps going after a failure so that as many services as possible are stopped; any
        /// failure makes the result false. Errors from old services go through Delegates.Add
        /// together with the log callback, while the three named services append to errors
        /// directly. An exception from any helper ends the whole step and returns false with its
        /// inner message.
        /// </summary>
        private bool StopAllServices(List<string> errors)
        {
            bool result = true;
            var error = string.Empty;
            try
            {
                foreach (string oldService in UoServiceHelper.OldServices)
                {
                    var status = ServiceHelper.GetServiceStatus(oldService, out error);
                    // A status error does not skip this service: the status value is still checked
                    // below.
                    if (!string.IsNullOrEmpty(error))
                    {
                        Delegates.Add(errors, error, _cbAdd2Log);
                        result = false;
                    }

                    if (status != ServiceState.NotFound)
                    {
                        _foundedOldServices.Add(oldService);
                        if (status != ServiceState.Stopped)
                        {
                            _cbAdd2Log?.Invoke($"  {oldService}", false);
                            if (!ServiceHelper.StopService(oldService, false, out error))
                            {
                                error = $"Can`t stop service '{oldService}'{(string.IsNullOrEmpty(error) ? string.Empty : $": {error}")}";
                                Delegates.Add(errors, error, _cbAdd2Log);
                                result = false;
                            }
                        }
                    }
                }

                // All three run even if an earlier one fails, in the order UOServer, Universal
                // Office Service, Universal Office Updater.
                if (!StopUoService("UOServer", out error))
                {
                    errors.Add(error);
                    result = false;
                }

                if (!StopUoService("Universal Office Service", out error))
                {
                    errors.Add(error);
                    result = false;
                }

                if (!StopUoService("Universal Office Updater", out error))
                {
                    errors.Add(error);
                    result = false;
                }

                return result;
            }
            catch (Exception e)
            {
                Delegates.Add(errors, e.InnerMessage(), _cbAdd2Log);
                return false;
            }
        }
        /// <summary>
        /// Returns true at once, without showing a step, when no old service was found. Otherwise
        /// it tries every found service and returns false if any uninstall failed.
        /// </summary>
        private bool RemoveOldServices(List<string> errors)
        {
            if (!_foundedOldServices.Any())
            {
                return true;
            }

            _cbStepInfo?.Invoke("Remove old services", 0);

            var result = true;
            foreach (string founded in _foundedOldServices)
            {
                _cbAdd2Log?.Invoke($"  remove {founded}", true);

                if (!ServiceHelper.Uninstall(founded, false, out var error))
                {
                    errors.Add(error);
                    result = false;
                }
            }

            return result;
        }
        /// <summary>
        /// Same pattern as RemoveOldServices, for the services recorded by StopUoService.
        /// </summary>
        private bool RemoveServices(List<string> errors)
        {
            if (!_foundedServices.Any())
            {
                return true;
            }

            _cbStepInfo?.Invoke("Remove services", 0);

            var result = true;
            foreach (string founded in _foundedServices)
            {
                _cbAdd2Log?.Invoke($"  remove {founded}", true);

                if (!ServiceHelper.Uninstall(founded, false, out var error))
                {
                    errors.Add(error);
                    result = false;
                }
            }

            return result;
        }

        /// <summary>
        /// Stores the script and callbacks for the helpers, then runs the steps in a fixed order.
        /// Service removal at the end depends on the lists filled while stopping, so it only has
        /// work to do when isServer is true. needReboot becomes true when at least one firewall
        /// port or allowed program is removed.
        /// </summary>
        public bool RunUninstall(MainScript mainScript, bool isServer,
                                 Delegates.UpdateStepInfo cbStepInfo, Delegates.Add2Log cbAdd2Log,
                                 List<string> errors, out bool needReboot)
        {
            needReboot = false;

            _mainScript = mainScript;
            _cbStepInfo = cbStepInfo;
            _cbAdd2Log = cbAdd2Log;

            // service
            if (isServer)
            {
                _cbStepInfo?.Invoke("Stop services", 0);
                if (!StopAllServices(errors))
                {
                    return false;
                }
            }

            //cleanup
            string error;
            // The result and error of this call are not checked.
            StartMenuHelper.DeleteDesktopShortcut("Universal Scheduling", out error);

            if (_mainScript != null)
            {
                // icons
                _cbStepInfo?.Invoke("Icon settings", 0);
                // Uses "Universal Office CPR" when the script gives no group name; a failure is
                // only logged, not added to errors.
                if (!StartMenuHelper.DeleteProgramMenu(_mainScript.DefaultGroupName ?? "Universal Office CPR", out error) && !string.IsNullOrEmpty(error))
                {
                    _cbAdd2Log?.Invoke($"  removing ProgramMenu error: {error}", false);
                }

                // Only icons with a Desktop name are handled. A false result with an empty error
                // is treated as nothing to remove and is not logged.
                foreach (var icon in _mainScript.Icons.Where(p => !string.IsNullOrEmpty(p.Desktop)).ToArray())
                {
                    if (StartMenuHelper.DeleteDesktopShortcut(icon.Desktop, out error))
                    {
                        _cbAdd2Log?.Invoke($"  removed Desktop shortcut: {icon.Desktop}", true);
                    }
                    else if (!string.IsNullOrEmpty(error))
                    {
                        _cbAdd2Log?.Invoke($"  removing Desktop shortcut error: {error}", false);
                    }
                }

                // firewall
                _cbStepInfo?.Invoke("Firewall settings", 0);
                // A false result with an empty error is passed over in silence; a non-empty error
                // is added to errors.
                foreach (PortInfo portInfo in _mainScript.Firewall.Ports)
                {
                    if (FirewallHelper.RemovePort(portInfo.Port, out error))
                    {
                        _cbAdd2Log?.Invoke($"  removed Port: {portInfo.Port}", true);
                        needReboot = true;
                    }
                    else if (!string.IsNullOrEmpty(error))
                    {
                        Delegates.Add(errors, $"Removing Port error: {error}", _cbAdd2Log);
                    }
                }

                foreach (var allowedProg in _mainScript.Firewall.AllowedPrograms)
                {
                    // Program paths in the script are relative to Constants.UniversalCprPath. A
                    // file missing there is reported as an error and skipped.
                    var path = Path.Combine(Constants.UniversalCprPath, allowedProg.Program);
                    if (!File.Exists(path))
                    {
                        Delegates.Add(errors, $"Removing Allow Program: not founded '{path}' for program '{allowedProg.Name}'!", _cbAdd2Log);
                        continue;
                    }

                    if (FirewallHelper.RemoveAllowProgram(path, out error))
                    {
                        _cbAdd2Log?.Invoke($"  removed Allow Program: {allowedProg.Program}", true);
                        needReboot = true;
                    }
                    else if (!string.IsNullOrEmpty(error))
                    {
                        Delegates.Add(errors, $"Removing Allow Program '{allowedProg.Program}' error: {error}", _cbAdd2Log);
                    }
                }

                // assemblies
                _cbStepInfo?.Invoke("Assemblies de-registration", 0);
                foreach (var s in _mainScript.Assemblies.RegSvr32)
                {
                    var path = Path.Combine(Constants.UniversalCprPath, s);
                    // Missing files are skipped silently here, unlike in the firewall step.
                    if (!File.Exists(path))
                    {
                        continue;
                    }

                    if (!ComRegister.UnregisterCom(path, out error))
                    {
                        Delegates.Add(errors, $"SrgRegister error for '{s}': {error}", _cbAdd2Log);
                    }
                }

                foreach (var ass in _mainScript.Assemblies.Registers)
                {
                    var path = Path.Combine(Constants.UniversalCprPath, ass.Program);
                    if (!File.Exists(path))
                    {
                        continue;
                    }

                    if (!RegAsmHelper.AssemblyUnRegistration(path, true, out error))
                    {
                        Delegates.Add(errors, $"RegAsm error for '{ass.Program}': {error}", _cbAdd2Log);
                    }
                }

                foreach (var gacutil in _mainScript.Assemblies.Gacutils)
                {
                    var path = Path.Combine(Constants.UniversalCprPath, gacutil);
                    if (!File.Exists(path))
                    {
                        continue;
                    }

                    try
                    {
                        // Publish.GacRemove removes the file's assembly from the GAC; an exception
                        // is recorded and the loop moves to the next entry.
                        Publish publish = new Publish();
                        publish.GacRemove(path);
                    }
                    catch (Exception ex)
                    {
                        Delegates.Add(errors, ex.InnerMessage(), _cbAdd2Log);
                    }
                }
            }

            // Their return values are not used; failures reach the caller only through errors.
            if (isServer)
            {
                RemoveOldServices(errors);
                RemoveServices(errors);
            }

            // Returns true even when errors were collected, so callers must check errors to find
            // partial failures.
            return true;
        }
    }
}

using System;
using System.IO;
using System.Reflection;
using ElteBex.Api;

namespace ElteBex.Install
{
    public static class AssemblyResolver
    {
        /// <summary>
        /// Loads a library the program cannot find beside itself from the product folder.
        /// </summary>
        [Obsolete("Libraries are expected beside the program.")]
        public static Assembly CurrentDomainOnAssemblyResolve(object sender, ResolveEventArgs args)
        {
            var file = Path.Combine(Constants.UniversalCprPath, new AssemblyName(args.Name).Name + ".dll");
            return File.Exists(file) ? Assembly.LoadFrom(file) : null;
        }
    }
}

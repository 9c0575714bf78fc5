using System;
using System.IO;
using Xunit;

// The product's paths (Constants) are Windows paths; under Mono they are relative, so each test
// runs in its own working folder. Tests change the working folder, so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ElteBex.Api.Tests
{
    public abstract class TempRoot : IDisposable
    {
        private readonly string _oldDir = Environment.CurrentDirectory;
        protected readonly string Root = Path.Combine(Path.GetTempPath(), "ebx-" + Guid.NewGuid().ToString("N"));

        protected TempRoot()
        {
            Directory.CreateDirectory(Root);
            Environment.CurrentDirectory = Root;
        }

        protected string Put(string path, string text)
        {
            var full = Path.Combine(Root, path);
            Directory.CreateDirectory(Path.GetDirectoryName(full));
            File.WriteAllText(full, text);
            return full;
        }

        public void Dispose()
        {
            Environment.CurrentDirectory = _oldDir;
            try { Directory.Delete(Root, true); } catch (IOException) { }
        }
    }
}

using System;
using System.IO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// Runs code as a start of the program: in a fresh AppDomain, where Config's static
    /// constructor runs again. The registry, home and files of all starts are kept in a temporary
    /// folder of this test run.
    /// </summary>
    public static class Start
    {
        /// <summary>The temporary folder where test.runsettings points the registry and HOME.</summary>
        public static readonly string Root = Path.GetDirectoryName(Environment.GetEnvironmentVariable("MONO_REGISTRY_PATH") ?? "");

        static Start()
        {
            if (Path.GetFileName(Root) != "ssdfresh-tests" || !Environment.GetEnvironmentVariable("HOME").StartsWith(Root))
                throw new InvalidOperationException("Run the tests with tests/test.runsettings, so they keep their home and registry in a temporary folder");
            Directory.CreateDirectory(Root);
            // fsutil.exe's stand-in lies beside the tests and is found on PATH, as on Windows.
            if (!Environment.GetEnvironmentVariable("PATH").StartsWith(AppDomain.CurrentDomain.BaseDirectory))
                Environment.SetEnvironmentVariable("PATH", AppDomain.CurrentDomain.BaseDirectory + Path.PathSeparator + Environment.GetEnvironmentVariable("PATH"));
        }

        /// <summary>
        /// Lays the sample machine of stubs/SampleMachine, an SSD holding C: and an HDD holding D:,
        /// into the registry, and lets WMI answer from the given file (by default the sample's).
        /// </summary>
        public static void SampleMachine(string wmiData = null)
        {
            Clean();
            string sample = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SampleMachine");
            Copy(Path.Combine(sample, "registry"), Environment.GetEnvironmentVariable("MONO_REGISTRY_PATH"));
            Environment.SetEnvironmentVariable("WMI_DATA", wmiData ?? Path.Combine(sample, "wmi.xml"));
        }

        private static void Copy(string from, string to)
        {
            Directory.CreateDirectory(to);
            foreach (string file in Directory.GetFiles(from))
                File.Copy(file, Path.Combine(to, Path.GetFileName(file)));
            foreach (string dir in Directory.GetDirectories(from))
                Copy(dir, Path.Combine(to, Path.GetFileName(dir)));
        }

        /// <summary>Forgets everything earlier starts left: registry, home and files.</summary>
        public static void Clean()
        {
            foreach (string dir in Directory.GetDirectories(Root))
                Directory.Delete(dir, true);
        }

        /// <summary>Runs the function in a new start of the program and gives back its result.</summary>
        public static T Run<T>(Func<T> function)
        {
            AppDomain domain = AppDomain.CreateDomain("start" + Guid.NewGuid().ToString("N"), null, AppDomain.CurrentDomain.SetupInformation);
            try
            {
                domain.SetData("function", function);
                domain.DoCallBack(Invoke);
                return (T)domain.GetData("result");
            }
            finally
            {
                AppDomain.Unload(domain);
            }
        }

        private static void Invoke()
        {
            Delegate function = (Delegate)AppDomain.CurrentDomain.GetData("function");
            AppDomain.CurrentDomain.SetData("result", function.DynamicInvoke());
        }
    }
}

using System;
using System.Diagnostics;
using System.IO;
using axTrans.Core;
using axTrans.Exceptions;
using axTrans.Map;
using Xunit;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace axTrans.Tests
{
    // Shared by the tests: a fresh folder per test, and a program of the solution run under mono
    // as a user starts it.
    public static class TestUtil
    {
        public static string BinDir
        {
            get { return AppDomain.CurrentDomain.BaseDirectory; }
        }

        public static string TempDir()
        {
            string dir = Path.Combine(Path.GetTempPath(), "axtests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        /// <summary>Runs the map through the job as xtranrun does (no License= given): the input stage, the
        /// output stage, then the licence refusal after the output is written. Returns the run's parameters.</summary>
        public static axInputParams RunJob(axMap map)
        {
            var prInput = new axInputParams();
            prInput.RuntimeMode = axRuntimeMode.Production;
            var job = new axTranslatorJob();
            axIDFTable table = job.RunInput(prInput, map);
            Assert.Contains("License=", Assert.Throws<axLicenseException>(() => job.RunOutput(prInput, map, table)).Message);
            return prInput;
        }

        /// <summary>Runs BinDir/exe with the arguments in workDir; returns the exit code, output in stdout.</summary>
        public static int Run(string exe, string workDir, out string stdout, params string[] args)
        {
            var psi = new ProcessStartInfo("mono", "\"" + Path.Combine(BinDir, exe) + "\" " + string.Join(" ", Array.ConvertAll(args, a => "\"" + a + "\"")));
            psi.WorkingDirectory = workDir;
            psi.UseShellExecute = false;
            psi.RedirectStandardOutput = true;
            psi.RedirectStandardError = true;
            psi.EnvironmentVariables["MONO_IOMAP"] = "all";
            using (var p = Process.Start(psi))
            {
                var err = p.StandardError.ReadToEndAsync();
                stdout = p.StandardOutput.ReadToEnd();
                if (!p.WaitForExit(120000)) { p.Kill(); throw new TimeoutException(exe); }
                stdout += err.Result;
                return p.ExitCode;
            }
        }
    }
}

using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using EleCasRegCom;

namespace Shared
{
    /// <summary>
    /// Runs stubs/ecr_sim.py (the simulated register) on a link of its own, /dev/ttyS&lt;number&gt;,
    /// unique to this test process. Dispose closes the library's port if it is open on that link,
    /// stops the simulator and removes the link.
    /// </summary>
    public sealed class SimulatedRegister : IDisposable
    {
        private static int counter;
        private readonly Process process;

        /// <summary>Model: DP500, DP50D, MP55LD, MP55, DP50 or GP100; options: further ecr_sim.py
        /// arguments, e.g. "--status-word", "0x100" or "--bad-check", "R2".</summary>
        public SimulatedRegister(string model, params string[] options)
        {
            MessageBoxes.Start();
            Model = model;
            int number = 100 + Process.GetCurrentProcess().Id % 800;
            do
                PortName = "/dev/ttyS" + number + (Interlocked.Increment(ref counter) % 100).ToString("00");
            while (File.Exists(PortName));
            ProcessStartInfo start = new ProcessStartInfo("python3",
                "\"" + Path.Combine(RepoRoot, "stubs", "ecr_sim.py") + "\" --link " + PortName + " --model " + model
                + (options.Length > 0 ? " " + string.Join(" ", options) : ""));
            start.UseShellExecute = false;
            start.RedirectStandardOutput = true;
            process = Process.Start(start);
            string line = null;
            Thread reader = new Thread(() => line = process.StandardOutput.ReadLine());
            reader.Start();
            if (!reader.Join(15000) || line == null || !line.StartsWith("ready"))
            {
                Dispose();
                throw new InvalidOperationException("ecr_sim.py did not start: " + line);
            }
        }

        public string Model { get; private set; }

        /// <summary>The link the register answers on (what Module.Instance.PortName is set to).</summary>
        public string PortName { get; private set; }

        /// <summary>The folder holding ECR.sln, found upwards from the test assembly (its
        /// original place: the test runner may run a shadow copy).</summary>
        public static string RepoRoot
        {
            get
            {
                string dir = Path.GetDirectoryName(new Uri(typeof(SimulatedRegister).Assembly.CodeBase).LocalPath);
                while (dir != null && !File.Exists(Path.Combine(dir, "ECR.sln")))
                    dir = Path.GetDirectoryName(dir);
                return dir;
            }
        }

        public void Dispose()
        {
            if (Module.Instance.SerialPort.IsOpen && Module.Instance.SerialPort.PortName == PortName)
                RegisterPort.Close();
            try
            {
                if (!process.HasExited)
                    process.Kill();
                process.WaitForExit(5000);
            }
            catch (InvalidOperationException)
            {
            }
            File.Delete(PortName);
        }
    }
}

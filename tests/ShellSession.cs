namespace Melmedex.MultiphysicsCoupling.GUI.Tests
{
    using System;
    using System.Diagnostics;
    using System.IO;

    /// <summary>Runs the shell (example/) as its own process, as a user would, and returns what it printed.</summary>
    internal static class ShellSession
    {
        public static string Run(params string[] commands)
        {
            return RunWith(false, commands);
        }

        /// <summary>Runs the shell with the core's beta features on or off.</summary>
        public static string RunWith(bool beta, params string[] commands)
        {
            var start = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "Example.dll"))
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                UseShellExecute = false,
            };
            start.Environment["MELMEDEX_SC_BETA"] = beta ? "1" : "0";
            using (var process = Process.Start(start))
            {
                process.StandardInput.Write(string.Join("\n", commands) + "\n");
                process.StandardInput.Close();
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return output.Replace("\r\n", "\n");
            }
        }

        /// <summary>What the shell printed for the last run of the command.</summary>
        public static string After(string output, string command)
        {
            return Printed(output, command, output.LastIndexOf("> " + command + "\n", StringComparison.Ordinal));
        }

        /// <summary>What the shell printed for the first run of the command.</summary>
        public static string First(string output, string command)
        {
            return Printed(output, command, output.IndexOf("> " + command + "\n", StringComparison.Ordinal));
        }

        private static string Printed(string output, string command, int start)
        {
            if (start < 0)
            {
                throw new ArgumentException("The command '" + command + "' did not run:\n" + output);
            }
            start += command.Length + 3;
            int end = output.IndexOf("\n> ", start - 1, StringComparison.Ordinal);
            return end < 0 ? output.Substring(start) : output.Substring(start, end - start + 1);
        }
    }
}

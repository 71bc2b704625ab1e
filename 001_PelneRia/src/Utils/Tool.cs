using System.Collections.Generic;
using System.Diagnostics;
using Microsoft.Win32;

namespace Syvadex.Utils
{
    public static class Tool
    {
        const string UninstallKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall";

        /// <summary>
        /// Runs a program without a window and waits for it to end. An empty workingFolder keeps
        /// the current folder.
        /// </summary>
        public static void RunExe(string exe, string arguments, string workingFolder)
        {
            ProcessStartInfo start = new ProcessStartInfo(exe, arguments)
            {
                UseShellExecute = false,
                CreateNoWindow = true,
            };
            if (!string.IsNullOrEmpty(workingFolder))
            {
                start.WorkingDirectory = workingFolder;
            }
            using (Process process = Process.Start(start))
            {
                process.WaitForExit();
            }
        }

        /// <summary>
        /// Installed programs whose name holds name (and whose version is displayVersion, unless
        /// it is empty), each mapped to its install folder ending in '\'. is64Bit picks the 64-bit
        /// or the 32-bit view of the registry.
        /// </summary>
        public static Dictionary<string, string> GetSoftwareMap(string name, bool is64Bit, string displayVersion)
        {
            Dictionary<string, string> map = new Dictionary<string, string>();
            foreach (RegistryKey program in InstalledPrograms(is64Bit))
            {
                string displayName = program.GetValue("DisplayName") as string;
                string folder = program.GetValue("InstallLocation") as string;
                if (!string.IsNullOrEmpty(displayName) && displayName.Contains(name) && !string.IsNullOrEmpty(folder) &&
                    (displayVersion.Length == 0 || displayVersion == program.GetValue("DisplayVersion") as string))
                {
                    map[displayName] = folder.EndsWith("\\") ? folder : folder + "\\";
                }
            }
            return map;
        }

        /// <summary>
        /// The version of the installed MELVETIX-IDE, or "" when it is not installed.
        /// </summary>
        public static string GetHT32IDEVersion()
        {
            foreach (bool is64Bit in new[] { true, false })
            {
                foreach (RegistryKey program in InstalledPrograms(is64Bit))
                {
                    string displayName = program.GetValue("DisplayName") as string;
                    if (displayName != null && displayName.Contains("MELVETIX-IDE"))
                    {
                        return program.GetValue("DisplayVersion") as string ?? "";
                    }
                }
            }
            return "";
        }

        /// <summary>
        /// The uninstall entries of the registry view, each open while it is enumerated.
        /// </summary>
        private static IEnumerable<RegistryKey> InstalledPrograms(bool is64Bit)
        {
            using (RegistryKey machine = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, is64Bit ? RegistryView.Registry64 : RegistryView.Registry32))
            using (RegistryKey uninstall = machine.OpenSubKey(UninstallKey))
            {
                foreach (string subKey in uninstall?.GetSubKeyNames() ?? new string[0])
                {
                    using (RegistryKey program = uninstall.OpenSubKey(subKey))
                    {
                        if (program != null)
                        {
                            yield return program;
                        }
                    }
                }
            }
        }
    }
}

using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace PelneRia.Services
{
    /// <summary>
    /// An INI file ("[section]" lines, then "key=value" lines), read and written with plain
    /// managed code. Sections and keys are matched without regard to case.
    /// </summary>
    public class IniFiles
    {
        public string FileName;

        public IniFiles(string fileName)
        {
            FileName = fileName;
        }

        /// <summary>
        /// The value of the key, or "" when the file, the section or the key is missing.
        /// </summary>
        public string IniReadvalue(string section, string key)
        {
            if (!File.Exists(FileName))
            {
                return "";
            }
            string[] lines = File.ReadAllLines(FileName, Encoding.Default);
            int index = FindKey(lines, section, key, out int sectionEnd);
            return index < 0 ? "" : lines[index].Substring(lines[index].IndexOf('=') + 1).Trim();
        }

        /// <summary>
        /// Sets the key, adding the file, the section or the key where missing; every other line
        /// stays as it is.
        /// </summary>
        public void IniWritevalue(string section, string key, string value)
        {
            List<string> lines = File.Exists(FileName) ? new List<string>(File.ReadAllLines(FileName, Encoding.Default)) : new List<string>();
            int index = FindKey(lines, section, key, out int sectionEnd);
            string line = key + "=" + value;
            if (index >= 0)
            {
                lines[index] = line;
            }
            else if (sectionEnd >= 0)
            {
                lines.Insert(sectionEnd, line);
            }
            else
            {
                lines.Add("[" + section + "]");
                lines.Add(line);
            }
            File.WriteAllLines(FileName, lines, Encoding.Default);
        }

        /// <summary>
        /// The line of the key in the section, or -1; sectionEnd is the line after the section's
        /// last entry, or -1 when there is no such section.
        /// </summary>
        private static int FindKey(IList<string> lines, string section, string key, out int sectionEnd)
        {
            sectionEnd = -1;
            bool inSection = false;
            for (int i = 0; i < lines.Count; i++)
            {
                string line = lines[i].Trim();
                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    inSection = string.Equals(line.Substring(1, line.Length - 2).Trim(), section, StringComparison.OrdinalIgnoreCase);
                    if (inSection)
                    {
                        sectionEnd = i + 1;
                    }
                }
                else if (inSection && line.Length > 0)
                {
                    int equals = line.IndexOf('=');
                    if (equals > 0 && string.Equals(line.Substring(0, equals).Trim(), key, StringComparison.OrdinalIgnoreCase))
                    {
                        return i;
                    }
                    sectionEnd = i + 1;
                }
            }
            return -1;
        }
    }
}

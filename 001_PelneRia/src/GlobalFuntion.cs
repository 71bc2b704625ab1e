using System.IO;
using System.Linq;

namespace PelneRia
{
    public static class GlobalFuntion
    {
        /// <summary>
        /// The number in the text, or 0 when it is empty or not a number.
        /// </summary>
        public static int String2Int(string str)
        {
            int.TryParse(str, out int value);
            return value;
        }

        /// <summary>
        /// Deletes every file of the folder whose name without its extension is baseName.
        /// </summary>
        public static void DeleteTargetFile(string folder, string baseName)
        {
            foreach (string file in Directory.GetFiles(folder))
            {
                if (Path.GetFileNameWithoutExtension(file) == baseName)
                {
                    File.Delete(file);
                }
            }
        }

        /// <summary>
        /// True when the text is not empty and holds digits only.
        /// </summary>
        public static bool IsNumeric(string str)
        {
            return !string.IsNullOrEmpty(str) && str.All(c => c >= '0' && c <= '9');
        }
    }
}

using System;
using System.IO;
using System.Linq;

namespace ModLauncherLibrary
{
    /// <summary>
    /// Reads what a mod needs from its .XComMod file and the folder around it.
    /// </summary>
    public static class ModHelpers
    {
        /// <summary>
        /// True when the [mod] section of the .XComMod file says RequiresXPACK=true.
        /// </summary>
        public static bool IsExpansionMod(string path)
        {
            IniSection section = new IniFile(path).FindSection("[mod]");
            return section != null && section.m_lines.Any(line => string.Equals(line.Replace(" ", string.Empty), "RequiresXPACK=true", StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// True when the mod holds no compiled script: no .u file in the Script folder beside the
        /// .XComMod file.
        /// </summary>
        public static bool IsContentOnlyMod(string path)
        {
            string scriptFolder = Path.Combine(Path.GetDirectoryName(path), "Script");
            return !Directory.Exists(scriptFolder) || Directory.GetFiles(scriptFolder, "*.u").Length == 0;
        }
    }
}

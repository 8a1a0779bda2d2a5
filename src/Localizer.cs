using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using ModLauncherLibrary;

namespace ModLauncherWPF
{
    public static class Localizer
    {
        static IDictionary<string, string> LocalizedText;
        static Localizer()
        {
            LocalizedText = new Dictionary<string, string>();
        }

        /// <summary>
        /// Clears the table first so keys from a previously selected language never linger after
        /// switching.
        /// </summary>
        static void SetFallbackText()
        {
            LocalizedText.Clear();
            LocalizedText["DisableModsTitle"] = "Disable Mods";
            LocalizedText["DisableModsToolTipTitle"] = "Start a new game with mods disabled.";
            LocalizedText["ModsTitle"] = "Mods";
            LocalizedText["SelectAllTitle"] = "Select All";
            LocalizedText["PlayButton"] = "Play";
            LocalizedText["WorkshopButton"] = "Workshop";
            LocalizedText["QuitButton"] = "Quit";
        }

        static void ParseAndAddLocText(string line)
        {
            // A value containing '=' splits into more than two parts and the line is skipped, so
            // values cannot hold that character.
            string[] split = line.Split('=');
            if (split.Length == 2)
            {
                // Got a key/value pair
                LocalizedText[split[0]] = split[1];
            }
            else
            {
                Console.WriteLine("Failed to parse INI line \"{0}\"", line);
            }
        }

        // This is used to set the display language of the launcher
        public static void SetLanguage(string Loc)
        {
            // These resources are embedded in the executing assembly
            var FilePath = "ModLauncherWPF.Resources.XComLauncher." + Loc.ToLower();

            // Set the fallback text.  If we find an INI file
            // its entries override the fallback text
            SetFallbackText();
            // A missing resource yields a null stream, and any failure here lands in the catch,
            // leaving the English fallback text in place.
            try
            {
                var currentAssembly = System.Reflection.Assembly.GetExecutingAssembly();
                using (Stream stream = currentAssembly.GetManifestResourceStream(FilePath))
                {
                    IniFile LocIniFile = new IniFile(stream);
                    // Only lines in the [XComLauncher] section are read; other sections are
                    // ignored.
                    IniSection LocSection = LocIniFile.FindSection("[XComLauncher]");
                    foreach(var Line in LocSection.m_lines)
                    {
                        ParseAndAddLocText(Line);
                    }
                }
            }
            catch
            {
                Console.WriteLine("Failed to parse INI file \"{0}\"", FilePath);
            }
        }

        // Extension method for localization
        public static string Localize(this string StrToLoc)
        {
            // If we have localized text, return it.  Otherwise my bad code needs fixin...
            if (LocalizedText.ContainsKey(StrToLoc))
            {
                // Keys are matched case-sensitively, exactly as written in the INI file or
                // fallback table.
                return LocalizedText[StrToLoc];
            }
            else
            {
                // Unknown keys return a visible marker instead of throwing, so a missing entry
                // shows up in the UI.
                return "NOT FOUND!";
            }
        }
    }
}

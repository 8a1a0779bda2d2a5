using System;
using System.Diagnostics;
using System.IO;
using Steamworks;
using System.Windows;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using System.Collections.Generic;
using System.Linq;

namespace ModLauncherWPF
{
    public class Launcher
    {
        // Lookup for Steam Language Name -> Game INI Name
        // https://partner.steamgames.com/doc/store/localization/languages
        private static Dictionary<string, string> SteamToGameLanguageMap = new Dictionary<string, string>
        {
            { "english", "INT" },
            { "french", "FRA" },
            { "german", "DEU" },
            { "italian", "ITA" },
            { "spanish", "ESN" },
            { "russian", "RUS" },
            { "polish", "POL" },
            { "japanese", "JPN" },
            { "koreana", "KOR" },
            { "schinese", "CHN" },
            { "tchinese", "CHT" }
        };

        // Lookup for INI Language Name -> Localization Name
        private static Dictionary<string, string> LanguageToLocaleMap = new Dictionary<string, string>
        {
            { "INT", "en" },
            { "FRA", "fr" },
            { "ITA", "it" },
            { "DEU", "de" },
            { "ESN", "es" },
            { "RUS", "ru" },
            { "POL", "pl" },
            { "KOR", "ko" },
            { "JPN", "ja" }
        };

        [DllImport("user32.dll")]
        [return: MarshalAsAttribute(UnmanagedType.Bool)]
        private static extern bool AllowSetForegroundWindow(int procID);

        private static bool bBigPicture = false;

        // This ensures we can find the game, tools, saves even if the game is installed to a 
        // steam library folder other than the main Steam folder
        private static string GetInstalledSteamRoot()
        {
            // OpenSubKey returns null when Steam is not registered, and the GetValue call then
            // throws.
            RegistryKey steam = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Classes\steam\Shell\Open\Command");
            string steam_exe = (string)steam.GetValue(null);
            steam.Close();
            // Keeps everything up to and including ".exe" and drops the quotes, so a value like
            // "\"C:\\Steam\\steam.exe\" -- \"%1\"" becomes C:\Steam\steam.exe.
            steam_exe = steam_exe.Substring(0, steam_exe.IndexOf(".exe") + 4);
            steam_exe = steam_exe.Trim(new char[] { '\"' });
            string steam_exe_dir = Path.GetDirectoryName(steam_exe);
            return steam_exe_dir;
        }

        // This ensures we can find the game, tools, saves even if the game is installed to a 
        // steam library folder other than the main Steam folder
        public static void SetWorkingDirectory()
        {
            string steam_exe_dir = GetInstalledSteamRoot();

            // Assumes the game sits in the main Steam library.
            string install_dir = System.IO.Path.Combine(steam_exe_dir, @"steamapps\common\Lazarus");
            string binaries_dir = System.IO.Path.Combine(install_dir, @"Binaries\Win32");

            System.Environment.CurrentDirectory = binaries_dir;
        }

        public static string GetSteamLanguage()
        {
            // Steam's Language query
            return SteamApps.GetCurrentGameLanguage();
        }

        public static string GetGameLanguage()
        {
            string SteamLanguage = GetSteamLanguage();
            string GameINILanguage = "INT";

            // On a miss TryGetValue sets the out value to null, which is why the null check that
            // follows is needed.
            SteamToGameLanguageMap.TryGetValue(SteamLanguage, out GameINILanguage);
            if (GameINILanguage == null)
                GameINILanguage = "INT";  // No mapping found, so use undecorated INI files

            return GameINILanguage;
        }

        public static void EnableBigPicture(bool bEnable)
        {
            bBigPicture = bEnable;
        }

        public static void LaunchGame(string gameExecutablePath)
        {
            LaunchApplication(gameExecutablePath);
        }

        private static void LaunchApplication(string AppEXE)
        {
            // Arguments passed to the launcher are forwarded to the game, after the marker that
            // follows.
            List<string> CmdLineArgList = new List<string>(Environment.GetCommandLineArgs());

            // Need to get remove the first "argument" as that is the path to our executable
            CmdLineArgList.RemoveAt(0);

            // Add this marker so that the game knows it's being started from the launcher
            CmdLineArgList.Insert(0, "-FROMLAUNCHER");

            // Add Big Picture flag
            if (bBigPicture) CmdLineArgList.Add("-BIGPICTURE");

            string Language = GetGameLanguage();
            CmdLineArgList.Add("-LANGUAGE=" + Language);

            Process proc = new Process();
            // Joined with single spaces; a forwarded argument that contains a space is quoted, so
            // it stays one argument.
            proc.StartInfo.Arguments = string.Join(" ", CmdLineArgList.Select(Arg => Arg.Contains(" ") ? "\"" + Arg + "\"" : Arg).ToArray());
            proc.StartInfo.UseShellExecute = true;
            proc.StartInfo.FileName = AppEXE;
            proc.StartInfo.WorkingDirectory = Path.GetDirectoryName(AppEXE);
            try
            {
                proc.Start();

                // force the focus to the game application instead of the launcher
                AllowSetForegroundWindow(proc.Id);
                
                // The launcher exits only after a successful start; on failure it stays open and
                // shows the error.
                App.Current.Shutdown(0);
            }
            catch (Exception e)
            {
                MessageBox.Show(e.ToString() + "\r\nApplication: " + AppEXE);
            }
        }

        public static string ConvertToLocale(string Language)
        {
            string CultureName = "en";

            // Unknown languages, including CHN and CHT which have no entry, fall back to "en".
            LanguageToLocaleMap.TryGetValue(Language, out CultureName);
            if (CultureName == null)
                CultureName = "en";

            return CultureName;
        }
    }
}

/*
 * At startup, initializes the Steam API, reads Steam's language and Big Picture state, maps the
 * language to a game code and a UI culture, and applies them to the current thread and the
 * localizer. If any step throws InvalidOperationException, an error box is shown and the
 * application shuts down with exit code -1.
 */
using System;
using System.Threading;
using System.Windows;
using Steamworks;

namespace ModLauncherWPF
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        public static AppId_t GToolAppId = new AppId_t(99650);
        public static AppId_t GContentAppId = new AppId_t(268500);

        public App()
        {
            try
            {
                SteamAPI.InitSafe();
                string SteamLanguage = Launcher.GetSteamLanguage();
                Launcher.EnableBigPicture(SteamUtils.IsSteamInBigPictureMode());
                string GameLanguage = Launcher.GetGameLanguage();
                // ConvertToLocale takes the game language code, such as "FRA", that the Steam
                // language maps to.
                string Locale = Launcher.ConvertToLocale(GameLanguage);

                System.Console.WriteLine("Steam Language: {0}, Locale: {1}", SteamLanguage, Locale);

                // The culture comes from two lookups with fallbacks, e.g. "schinese" maps to
                // "CHN", which has no locale entry, so the UI culture becomes "en".
                Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo(Locale);

                Localizer.SetLanguage(GameLanguage);
            }
            catch (InvalidOperationException ex)
            {
                MessageBox.Show("Unable to launch the application.  Ensure that Steam is running and that you are logged in." + "\n\nReason: " + ex.Message, "Failed to Launch", MessageBoxButton.OK, MessageBoxImage.Error);
                // Exit code -1 marks the failed start.
                App.Current.Shutdown(-1);
            }
        }
    }
}

/*
 * Checks the WPF launcher's parts that need no window. These are the localizer and its English
 * fallback, the mapping from Steam's language to the game's language and locale, the mod list's
 * order and warning flags in each game mode, and an XML round trip of the saved choices. Shown
 * renders the visible list as each mod name plus " (!)" where the warning icon shows, so one array
 * states both order and flags.
 */
using ModLauncherLibrary;
using ModLauncherWPF;
using Steamworks;
using System;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using Xunit;

namespace ModLauncher.Tests
{
    public class LauncherTests
    {
        private static Mod NewMod(string name, bool requiresExpansion)
        {
            return new Mod { m_name = name, m_modID = name, m_description = name + " text", m_requiresExpansion = requiresExpansion };
        }

        private static string[] Shown(ModListViewModel list)
        {
            return list.Mods.Select(mod => mod.ModName + (mod.ShowWarningIcon ? " (!)" : string.Empty)).ToArray();
        }

        /// <summary>
        /// Only XpackOne needs the expansion, and it sits between the two base mods, so the
        /// expected lists show mods of the current mode moved ahead of the others.
        /// </summary>
        private static readonly Mod[] Mods = { NewMod("BaseOne", false), NewMod("XpackOne", true), NewMod("BaseTwo", false) };

        [Fact]
        public void LocalizerReadsTheEmbeddedFileAndFallsBackToEnglish()
        {
            Localizer.SetLanguage("INT");
            Assert.NotEqual("NOT FOUND!", "ModWarning".Localize());
            Assert.Equal("Play", "PlayButton".Localize());

            Localizer.SetLanguage("FRA");
            // French lacks a ModWarning entry, so "NOT FOUND!" comes back, while SelectAllTitle
            // falls back to its English text.
            Assert.Equal("NOT FOUND!", "ModWarning".Localize());
            Assert.Equal("Select All", "SelectAllTitle".Localize());
        }

        [Fact]
        public void SteamLanguageMapsToGameLanguageAndLocale()
        {
            Environment.SetEnvironmentVariable("STEAM_STANDIN_LANGUAGE", "french");
            // InitSafe succeeds only because the language setting is set just above.
            Assert.True(SteamAPI.InitSafe());
            Assert.Equal("FRA", Launcher.GetGameLanguage());
            Assert.Equal("fr", Launcher.ConvertToLocale(Launcher.GetGameLanguage()));

            // No second InitSafe: SteamAPI stays initialized and reads the setting on each call,
            // so an unknown Steam language gives INT.
            Environment.SetEnvironmentVariable("STEAM_STANDIN_LANGUAGE", "klingon");
            Assert.Equal("INT", Launcher.GetGameLanguage());
            Assert.Equal("en", Launcher.ConvertToLocale("CHN"));
        }

        [Fact]
        public void ModeSwitchShowsTheOtherModesModsFlaggedAndLast()
        {
            ModListViewModel list = new ModListViewModel(Mods, XCOM2Mode.BaseGame);

            list.CurrentMode = XCOM2Mode.Expansion1;

            // In the expansion mode the expansion mod leads, and both base mods follow flagged, in
            // their input order.
            Assert.Equal(new[] { "XPACKONE", "BASEONE (!)", "BASETWO (!)" }, Shown(list));
        }

        [Fact]
        public void BuiltAndRefreshedListsMatchTheListAfterModeSwitches()
        {
            ModListViewModel list = new ModListViewModel(Mods, XCOM2Mode.BaseGame);
            string[] built = Shown(list);
            Assert.Equal(new[] { "BASEONE", "BASETWO", "XPACKONE (!)" }, built);

            list.CurrentMode = XCOM2Mode.Expansion1;
            list.CurrentMode = XCOM2Mode.BaseGame;
            // Switching away and back must restore exactly the list the constructor built.
            Assert.Equal(built, Shown(list));

            list.UpdateModList(Mods);
            Assert.Equal(built, Shown(list));
        }

        [Fact]
        public void SavedChoicesKeepTheModeAndTicks()
        {
            ModListViewModel list = new ModListViewModel(Mods, XCOM2Mode.BaseGame);
            list.CurrentMode = XCOM2Mode.Expansion1;
            // Index 2 has to be BaseTwo for the last assertion to hold.
            list.AllMods[2].IsChecked = true;
            // As SerializeActiveMods saves it: without the mod data and descriptions.
            foreach (ModViewModel mod in list.AllMods)
            {
                mod.ModData = null;
                mod.ModDescription = string.Empty;
            }

            XmlSerializer serializer = new XmlSerializer(typeof(ModListViewModel));
            MemoryStream saved = new MemoryStream();
            serializer.Serialize(saved, list);
            // Rewinds the stream; otherwise Deserialize would start reading at its end.
            saved.Position = 0;
            ModListViewModel restored = (ModListViewModel)serializer.Deserialize(saved);

            Assert.Equal(XCOM2Mode.Expansion1, restored.CurrentMode);
            Assert.Equal(new[] { "BASETWO" }, restored.AllMods.Where(mod => mod.IsChecked).Select(mod => mod.ModName));
        }
    }
}

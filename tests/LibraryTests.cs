/*
 * Checks the library against real files, each test in a fresh temp folder. It covers the INI
 * reader and writer, the .XComMod and Script checks in ModHelpers, and GetSubscribedMods run over
 * a Workshop folder named through environment variables. WriteMod lays out a mod as the code reads
 * it: an .XComMod file named after the mod and, optionally, a compiled .u file in a Script
 * subfolder.
 */
using ModLauncherLibrary;
using Steamworks;
using System;
using System.IO;
using System.Linq;
using Xunit;

// The Steam stand-in and the launcher read process-wide settings and static state.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ModLauncher.Tests
{
    public class LibraryTests
    {
        private static string NewFolder()
        {
            // A new GUID folder on each call keeps tests from seeing each other's files.
            string folder = Path.Combine(Path.GetTempPath(), "ModLauncherTests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }

        private static string WriteMod(string folder, string name, string text, bool withScript)
        {
            Directory.CreateDirectory(folder);
            string path = Path.Combine(folder, name + ".XComMod");
            File.WriteAllText(path, text);
            if (withScript)
            {
                Directory.CreateDirectory(Path.Combine(folder, "Script"));
                File.WriteAllText(Path.Combine(folder, "Script", name + ".u"), "compiled");
            }
            return path;
        }

        [Fact]
        public void IniFileRewritesOneSectionAndKeepsTheRest()
        {
            // Neither the file nor its Config folder exists yet.
            string path = Path.Combine(NewFolder(), "Config", "DefaultModOptions.ini");
            // A missing file reads as an empty IniFile, not an error.
            Assert.Null(new IniFile(path).FindSection("[Engine.XComModOptions]"));

            IniFile created = new IniFile(path);
            created.ClearSection("[Engine.XComModOptions]");
            created.AddLine("[Engine.XComModOptions]", "ActiveMods=\"Old\"");
            // createDirectory makes the Config folder; clearReadOnly has no file to change yet.
            created.Write(path, true, true);
            // A second section is added as raw text, with spaces and a comment line that the
            // reader must keep as written.
            File.AppendAllText(path, "[Other]\r\n; kept as written\r\nKey = Value\r\n");

            IniFile ini = new IniFile(path);
            Assert.Null(ini.FindSection("[Missing]"));
            // Clearing drops the "Old" line written before, so only A and B remain, in order, and
            // [Other] stays after them.
            ini.ClearSection("[Engine.XComModOptions]");
            ini.AddLine("[Engine.XComModOptions]", "ActiveMods=\"A\"");
            ini.AddLine("[Engine.XComModOptions]", "ActiveMods=\"B\"");
            ini.Write(path, true, true);

            Assert.Equal(new[] { "[Engine.XComModOptions]", "ActiveMods=\"A\"", "ActiveMods=\"B\"", "[Other]", "; kept as written", "Key = Value" }, File.ReadAllLines(path));
            // The lookup ignores case, so "[other]" finds "[Other]".
            Assert.Equal(new[] { "; kept as written", "Key = Value" }, new IniFile(path).FindSection("[other]").m_lines);
            Assert.Throws<ArgumentNullException>(() => new IniFile((Stream)null));
        }

        [Fact]
        public void ModHelpersReadTheModFileAndScriptFolder()
        {
            string root = NewFolder();
            // Counts as an expansion mod because spaces are removed and case is ignored before
            // comparing with RequiresXPACK=true.
            string expansionMod = WriteMod(Path.Combine(root, "A"), "A", "[mod]\r\npublishedFileId=0\r\nrequiresxpack = TRUE\r\n", true);
            // The true line sits under [other], and only the [mod] section counts, so B is a
            // base-game mod.
            string baseMod = WriteMod(Path.Combine(root, "B"), "B", "[mod]\r\nRequiresXPACK=false\r\n[other]\r\nRequiresXPACK=true\r\n", false);
            // An empty Script folder still means content only, since only .u files count.
            Directory.CreateDirectory(Path.Combine(root, "B", "Script"));

            Assert.True(ModHelpers.IsExpansionMod(expansionMod));
            Assert.False(ModHelpers.IsExpansionMod(baseMod));
            Assert.False(ModHelpers.IsContentOnlyMod(expansionMod));
            Assert.True(ModHelpers.IsContentOnlyMod(baseMod));
        }

        [Fact]
        public void SubscribedModsComeFromTheWorkshopFolder()
        {
            string workshop = NewFolder();
            WriteMod(Path.Combine(workshop, "1001"), "FirstMod", "[mod]\r\nTitle=First Mod\r\nDescription=Adds a class\r\nRequiresXPACK=true\r\n", true);
            WriteMod(Path.Combine(workshop, "1002"), "SecondMod", "[mod]\r\nTitle=Second Mod\r\n", false);
            // 1003 is numeric, so it is subscribed and installed, but it has no .XComMod file and
            // is skipped. notanitem is not a number, so it is not subscribed at all.
            Directory.CreateDirectory(Path.Combine(workshop, "1003"));
            Directory.CreateDirectory(Path.Combine(workshop, "notanitem"));
            // The settings go in before InitSafe, which needs the language one.
            Environment.SetEnvironmentVariable("STEAM_STANDIN_WORKSHOP", workshop);
            Environment.SetEnvironmentVariable("STEAM_STANDIN_LANGUAGE", "english");
            Assert.True(SteamAPI.InitSafe());

            // Sorted because the file system returns folders in no fixed order.
            Mod[] mods = CGetSubscribedMods.GetSubscribedMods().OrderBy(mod => mod.m_modID).ToArray();

            Assert.Equal(new[] { "FirstMod", "SecondMod" }, mods.Select(mod => mod.m_modID));
            Assert.Equal(new[] { "First Mod", "Second Mod" }, mods.Select(mod => mod.m_name));
            Assert.Equal("Adds a class", mods[0].m_description);
            Assert.Equal(Path.Combine(workshop, "1001"), mods[0].m_Location);
            Assert.Equal(1001UL, mods[0].m_details.m_nPublishedFileId.m_PublishedFileId);
            // Both are ready because SendQueryUGCRequest completes the query at once, so the first
            // RunCallbacks delivers it.
            Assert.All(mods, mod => Assert.True(mod.m_bIsReady && mod.m_modType == Mod.ModType.Subscribed));
            // FirstMod says RequiresXPACK=true and has a script. SecondMod has neither, so it is
            // content only.
            Assert.Equal(new[] { true, false }, mods.Select(mod => mod.m_requiresExpansion));
            Assert.Equal(new[] { false, true }, mods.Select(mod => mod.m_isContentOnlyMod));
        }
    }
}

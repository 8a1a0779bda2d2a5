/*
 * Runs the launcher's main window: it finds the game and expansion install roots, collects
 * subscribed and local mods, and hands them to a ModListViewModel whose checked state it restores
 * from an XML file under the application data folder. The constructor order matters: the
 * background brushes come first, then RootPaths from LocateDirectories, because GetMods and the
 * final CurrentMode assignment both read them. CurrentMode is the shared state behind everything:
 * it picks the root that every working-path property resolves against, and changing it re-filters
 * the mod list and swaps the background. Play saves the checked state, then either rewrites or
 * clears the mod sections of the engine and mod-options ini files, and starts the game executable.
 */
using Microsoft.Win32;
using ModLauncherLibrary;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Xml.Serialization;

namespace ModLauncherWPF
{
    public class MainWindowViewModel : ModLauncherWPF.Notifier
    {
        #region Localized text accessors

        /// <summary>
        /// Each getter calls Localizer.Localize on every read and raises no change notification, so
        /// bound text shows whatever the localizer returns when the binding first reads it.
        /// </summary>
        public string DisableModsTitle { get { return Localizer.Localize("DisableModsTitle"); } }
        public string DisableModsToolTipTitle { get { return Localizer.Localize("DisableModsToolTipTitle"); } }
        public string ModsTitle { get { return Localizer.Localize("ModsTitle"); } }
        public string SelectAllTitle { get { return Localizer.Localize("SelectAllTitle"); } }

        public string PlayButton { get { return Localizer.Localize("PlayButton"); } }
        public string WorkshopButton { get { return Localizer.Localize("WorkshopButton"); } }
        public string QuitButton { get { return Localizer.Localize("QuitButton"); } }


        #endregion

        //  Static data
        //  Client editable Command Line Arguments - "-seizeplayeronstart"
        private readonly IDictionary<XCOM2Mode, string> RootPaths = new Dictionary<XCOM2Mode, string>();
        /// <summary>
        /// Each relative path is joined to a root from RootPaths. The mods path ends in a
        /// backslash, so every mods folder built from it also ends in one, and that form is what
        /// ends up in the ModRootDirs ini lines.
        /// </summary>
        private readonly string RelativeModsPath = @"XComGame\Mods\";
        private readonly string RelativeGameConfigPath = @"XComGame\Config\";
        private readonly string RelativeRootConfigPath = @"XComGame\Config\";
        private readonly string RelativeDevelopmentExe = @"Binaries\Win64\XComGame.exe";
        /// <summary>
        /// This is the only executable the code launches; GameExecutablePath joins it to the
        /// current mode's root.
        /// </summary>
        private readonly string RelativeSteamExe = @"Binaries\Win64\XCom2.exe";

        /// <summary>
        /// Process.Start with this address hands it to the shell, which opens it in the default
        /// browser.
        /// </summary>
        private readonly string WorkshopUrl = @"http://steamcommunity.com/app/268500/workshop/";
        /// <summary>
        /// Assigned once in the constructor from GetModsLocation. It names the expansion-side
        /// mod_data.xml, and both restore and save use that file whatever the current mode is.
        /// </summary>
        private readonly string SavedModsLocation;

        //  Instance Fields
        IEnumerable<Mod> m_modList;

        /// <summary>
        /// Fallback engine file in the install config folder, used by ModifyEngineIni only when the
        /// per-user XComEngine.ini is missing.
        /// </summary>
        private const string DefaultEngineFile = @"DefaultEngine.ini";
        private const string DefaultModOptionsFile = @"DefaultModOptions.ini";
        private const string DefaultXComEngineFile = @"XComEngine.ini";
        /// <summary>
        /// The section names include their brackets because they are passed as-is to the IniFile
        /// FindSection, ClearSection and AddLine calls.
        /// </summary>
        private const string DownloadableContentEnumeratorIniSection = "[Engine.DownloadableContentEnumerator]";
        private const string XComModOptionsIniSection = "[Engine.XComModOptions]";


        #region Commands

        //  Commands
        private DelegateCommand _playCommand;
        /// <summary>
        /// Each command is built on first read and cached, so every binding gets the same instance;
        /// the commands below all follow this pattern.
        /// </summary>
        public ICommand PlayCommand
        {
            get
            {
                if (_playCommand == null)
                {
                    _playCommand = new DelegateCommand(PlayCommandExecute);
                }
                return _playCommand;
            }
        }
        /// <summary>
        /// SerializeActiveMods parks each mod's description and data model here while it blanks
        /// them on the view model, so the saved XML carries neither, and then puts them back
        /// afterwards.
        /// </summary>
        private struct ModDescriptionSaver
        {
            public readonly string Description;
            public readonly Mod ModData;
            public ModDescriptionSaver(string description, Mod modData)
            {
                Description = description;
                ModData = modData;
            }
        }

        private DelegateCommand _quitCommand;
        public ICommand QuitCommand
        {
            get
            {
                if (_quitCommand == null)
                {
                    _quitCommand = new DelegateCommand(QuitCommandExecute);
                }
                return _quitCommand;
            }
        }

        private DelegateCommand _refreshCommand;
        public ICommand RefreshCommand
        {
            get
            {
                if (_refreshCommand == null)
                {
                    _refreshCommand = new DelegateCommand(RefreshCommandExecute);
                }
                return _refreshCommand;
            }
        }

        private DelegateCommand _workshopCommand;
        public ICommand WorkshopCommand
        {
            get
            {
                if (_workshopCommand == null)
                {
                    _workshopCommand = new DelegateCommand(WorkshopCommandExecute);
                }
                return _workshopCommand;
            }
        }

        private DelegateCommand _settingsCommand;
        public ICommand SettingsCommand
        {
            get
            {
                if (_settingsCommand == null)
                {
                    _settingsCommand = new DelegateCommand(SettingsCommandExecute);
                }
                return _settingsCommand;
            }
        }

        private DelegateCommand _selectXCOM2Command;
        public ICommand SelectXCOM2Command
        {
            get
            {
                if (_selectXCOM2Command == null)
                {
                    _selectXCOM2Command = new DelegateCommand(SelectXCOM2CommandExecute);
                }
                return _selectXCOM2Command;
            }
        }

        private DelegateCommand _selectExpansionCommand;
        public ICommand SelectExpansionCommand
        {
            get
            {
                if (_selectExpansionCommand == null)
                {
                    _selectExpansionCommand = new DelegateCommand(SelectExpansionCommandExecute);
                }
                return _selectExpansionCommand;
            }
        }

        #endregion

        #region Working Paths

        /// <summary>
        /// The RootPaths indexer throws KeyNotFoundException if LocateDirectories has not run yet.
        /// The constructor calls it before anything reads these path properties.
        /// </summary>
        private string RootPath { get { return RootPaths[CurrentMode]; }}
        private string ModsPath { get { return Path.Combine(RootPath, RelativeModsPath); } }
        private string RootConfigPath { get { return Path.Combine(RootPath, RelativeRootConfigPath); } }
        /// <summary>
        /// When running from a Steam library folder, the per-user config under Documents\my
        /// games\&lt;appGameName&gt;\XComGame\Config\ is used. Otherwise the config folder under
        /// the current mode's install root is used. This means switching modes can switch which
        /// user config folder is edited.
        /// </summary>
        private string GameConfigPath { get {  return IsRunningFromSteam ? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "my games", appGameName, RelativeGameConfigPath) : Path.Combine(RootPath, RelativeGameConfigPath); } }
        private string GameExecutablePath { get { return Path.Combine(RootPath, RelativeSteamExe); } }


        /// <summary>
        /// This check reads the process's current working directory, not the executable's location.
        /// The full path of "." is lower-cased and searched for steamapps\common\, so starting the
        /// launcher from another working directory changes every path built from this flag.
        /// </summary>
        private bool IsRunningFromSteam { get { return AppPath.ToLower().Contains(@"steamapps\common\"); } }
        private static string AppPath { get { return Path.GetFullPath("."); } }
        
        /// <summary>
        /// Only Expansion1 gets the expansion's folder name; every other mode gets the base game's
        /// folder name. The value is used only for the per-user config path.
        /// </summary>
        private string appGameName
        {
            get
            {
                if(CurrentMode == XCOM2Mode.Expansion1)
                    return "XCOM2 War Of The Chosen";
                else
                    return "XCOM2";
            }
        }
        #endregion

        #region Bindables

        private ModListViewModel _modListViewModel;
        public ModListViewModel ModListViewModel { get { return _modListViewModel; } }

        //  Status flags
        private bool _hasMods;
        /// <summary>
        /// The setters on this property and the bindables below raise PropertyChanged only when the
        /// value actually changes.
        /// </summary>
        public bool HasMods
        {
            get { return _hasMods; }
            set
            {
                if (_hasMods != value)
                {
                    _hasMods = value;
                    OnPropertyChanged("HasMods");
                }
            }
        }

        private bool _disableMods;
        public bool DisableMods
        {
            get { return _disableMods; }
            set
            {
                if (_disableMods != value)
                {
                    _disableMods = value;
                    OnPropertyChanged("DisableMods");
                }
            }
        }

        private bool _selectAll;
        /// <summary>
        /// A change pushes the new value onto every shown mod's IsChecked before notifying.
        /// Assigning the value it already has does nothing, so the flag can stay true while single
        /// mods have been unchecked by hand.
        /// </summary>
        public bool SelectAllMods
        {
            get { return _selectAll; }
            set
            {
                if (_selectAll != value)
                {
                    _selectAll = value;
                    ToggleModsSelected();
                    OnPropertyChanged("SelectAllMods");
                }
            }
        }

        private XCOM2Mode _currentMode;
        /// <summary>
        /// The mod list is re-filtered and the background swapped before CurrentMode is announced,
        /// so anything bound to it sees a consistent state. _backgroundBrushes must already hold
        /// the new mode, or the indexer throws.
        /// </summary>
        public XCOM2Mode CurrentMode
        {
            get { return _currentMode; }
            set
            {
                if (_currentMode == value)
                    return;

                _currentMode = value;
                this.ModListViewModel.CurrentMode = value;

                BackgroundBrush = _backgroundBrushes[value];

                this.OnPropertyChanged("CurrentMode");
            }
        }

        private Brush _backgroundBrush = null;
        /// <summary>
        /// Filled by PopulateBackgroundBrushDictionary, the first call in the constructor. An entry
        /// can be null when ConstructImageBrush cannot build its URI.
        /// </summary>
        private readonly IDictionary<XCOM2Mode, Brush> _backgroundBrushes = new Dictionary<XCOM2Mode, Brush>();
        public Brush BackgroundBrush
        {
            get { return _backgroundBrush; }
            set
            {
                // This is a reference comparison: assigning the same brush instance raises no
                // notification.
                if (_backgroundBrush == value)
                    return;

                _backgroundBrush = value;
                this.OnPropertyChanged("BackgroundBrush");
            }
        }

        #endregion

        #region Handlers
        //  Event handlers
        private void ToggleModsSelected()
        {
            // Every mod is shown, the other mode's too, so every mod is touched.
            foreach (ModViewModel modVM in this.ModListViewModel.Mods)
            {
                // ModViewModel raises its own IsChecked change only for mods whose value actually
                // differs.
                modVM.IsChecked = _selectAll;
            }
        }

        #endregion


        //  Constructor
        public MainWindowViewModel()
        {
            // The brushes must exist before CurrentMode is assigned at the end of the constructor,
            // because that setter indexes _backgroundBrushes.
            PopulateBackgroundBrushDictionary();

            //  Locate the directories before unerlying data gets modified by us
            LocateDirectories();
            // GetMods reads RootPaths for both modes through GetModsFolder, so it must come after
            // LocateDirectories.
            m_modList = GetMods();

            _hasMods = m_modList.Any();
            _hasMods = true;      // Allow switching modes w/no mods

            // The list is built with CurrentMode's initial value; the saved mode is applied to it
            // later, in RestoreEnabledMods.
            _modListViewModel = new ModListViewModel(m_modList, CurrentMode);

            // GetModsLocation also creates both save folders, and it may copy the base-game save
            // over to the expansion side.
            SavedModsLocation = GetModsLocation();
            // Restoring can change ModListViewModel.CurrentMode directly, bypassing this class's
            // setter, which the next line then catches up with.
            RestoreEnabledMods();

            //  For some reason I can't get bindings set up in the XAML to update this properly, so just do it programmatically
            CurrentMode = this.ModListViewModel.CurrentMode;
            // The CurrentMode setter returns early when the mode has not changed, so the brush is
            // also assigned here to cover that case.
            BackgroundBrush = _backgroundBrushes[CurrentMode];
        }

        /// <summary>
        /// Both save paths sit under ApplicationData, in a folder named after the entry assembly
        /// (or the executing assembly when there is no entry assembly). Example: an entry assembly
        /// named Launcher gives ...\Roaming\Launcher\ModData\mod_data.xml for the base game and
        /// ...\Roaming\Launcher\ModData_XPAC\mod_data.xml for the expansion.
        /// </summary>
        private string GetModsLocation()
        {
            //  This is dumb, but returns the name of whatever the executing entry assmebly is, since I can use the debugger to run it from a non-standard location.
            Assembly entryAssembly = Assembly.GetEntryAssembly();
            if (entryAssembly == null)
                entryAssembly = Assembly.GetExecutingAssembly();

            AssemblyName name = entryAssembly.GetName();
            string executableName = name.Name;

            string baseSaveDataPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);

            string savedModsLocationBase = Path.Combine(baseSaveDataPath, executableName, @"ModData\mod_data.xml");
            string savedModsLocationXPAC = Path.Combine(baseSaveDataPath, executableName, @"ModData_XPAC\mod_data.xml");

            if (!Directory.Exists(Path.GetDirectoryName(savedModsLocationBase)))
            {
                Directory.CreateDirectory(Path.GetDirectoryName(savedModsLocationBase));
            }
            if (!Directory.Exists(Path.GetDirectoryName(savedModsLocationXPAC)))
            {
                Directory.CreateDirectory(Path.GetDirectoryName(savedModsLocationXPAC));
            }

            // The copy runs only when the base file exists and the expansion file does not, so an
            // existing expansion save is never overwritten. File.Copy without its overwrite flag
            // would throw in that case.
            if (File.Exists(savedModsLocationBase) && !File.Exists(savedModsLocationXPAC))
            {
                File.Copy(savedModsLocationBase, savedModsLocationXPAC);
            }

            // The base-game path is never returned; after the one-time copy, only the expansion
            // file is read and written.
            return savedModsLocationXPAC;
        }


        /// <summary>
        /// Deserializes the saved list, applies its mode to the live list, and then checks each
        /// live mod whose ModName matches a checked saved entry. Saved entries with no live match
        /// are skipped. When several live mods share a name, only the first one is checked.
        /// </summary>
        private void RestoreEnabledMods()
        {
            string savedModsDirectory = Path.GetDirectoryName(SavedModsLocation);
            // GetModsLocation has already created this folder; CreateDirectory here acts only if
            // it has since gone missing.
            CreateDirectory(savedModsDirectory);

            if (File.Exists(SavedModsLocation))
            {
                try
                {
                    XmlSerializer serializer = new XmlSerializer(typeof(ModListViewModel));
                    using (FileStream reader = File.OpenRead(SavedModsLocation))
                    {
                        // If the cast yields null, it is ignored and every mod stays unchecked.
                        ModListViewModel modList = serializer.Deserialize(reader) as ModListViewModel;
                        if (modList != null)
                        {
                            //  Need to respect XPAC saved mods to restore state.  Don't trust that the options set are a valid intersection (e.g., XPAC requires)
                            this.ModListViewModel.CurrentMode = modList.CurrentMode;
                            // Only checked entries are applied; mods unchecked in the save keep
                            // the default of false from their constructor.
                            foreach (ModViewModel checkedMod in modList.AllMods.Where(mod => mod.IsChecked))
                            {
                                ModViewModel mod = this.ModListViewModel.AllMods.FirstOrDefault(mod2 => mod2.ModName == checkedMod.ModName);
                                if (mod != null)
                                {
                                    mod.IsChecked = true;
                                }
                            }
                        }
                    }
                }
                catch (Exception)
                {
                    //  Assume that we had crud that caused the file to not be readable.  Throw it away and start with an empty file
                    try
                    {
                        File.Delete(SavedModsLocation);
                    }
                    catch (Exception)
                    {
                        //  OK, we can't even clean up the file.  Just give up.
                    }

                    //  Tell the user that all bets are off regarding previous mod load lists.
                    string errorText = "Unable to determine which mods were previously enabled.";
                    // The message appears only when an existing file fails to load; a missing file
                    // just leaves every mod unchecked.
                    MessageBox.Show(errorText, "File load error!");
                }
            }
        }

        void CreateDirectory(string directory)
        {
            if (!Directory.Exists(directory))
            {
                Directory.CreateDirectory(directory);
            }
        }

        #region XCOM2 Mod Access

        /// <summary>
        /// Subscribed mods come first, followed by local mods from each mode's folder. In
        /// stand-alone mode both modes share one root, so each local mod there is added once per
        /// mode.
        /// </summary>
        private IEnumerable<Mod> GetMods()
        {
            List<Mod> mods = new List<Mod>(CGetSubscribedMods.GetSubscribedMods());
            mods.AddRange(GetLocalMods());

            return mods;
        }


        /// <summary>
        /// Each immediate subfolder of a mode's mods folder counts as a mod if it holds a .XComMod
        /// file at its own top level. Only the first such file is used, and subfolders without one
        /// are skipped. A mods folder that does not exist is passed over.
        /// </summary>
        private IEnumerable<Mod> GetLocalMods()
        {
            List<Mod> mods = new List<Mod>();
            foreach (XCOM2Mode mode in Enum.GetValues(typeof(XCOM2Mode)))
            {
                string modsFolder = GetModsFolder(mode);
                //  Get each subfolder
                if(Directory.Exists(modsFolder))
                {
                    foreach (string modFolder in Directory.EnumerateDirectories(modsFolder))
                    {
                        string modFile = Directory.GetFiles(modFolder, "*.XComMod", SearchOption.TopDirectoryOnly).FirstOrDefault();
                        if (!string.IsNullOrEmpty(modFile))
                        {
                            mods.Add(ConstructLocalMod(modFile, mode));
                        }
                    }
                }
            }

            return mods;
        }

        /// <summary>
        /// Name and ID are both the .XComMod file name without its extension, so Foo.XComMod writes
        /// ActiveMods="Foo". The description holds the mod's folder path. m_Location is the mode's
        /// mods folder, not the mod's own folder. The mod is marked OK and ready so that
        /// GetModRootDirectories counts it.
        /// </summary>
        private Mod ConstructLocalMod(string filePath, XCOM2Mode mode)
        {
            Mod mod = new Mod();
            mod.m_details.m_eResult = Steamworks.EResult.k_EResultOK;
            mod.m_modType = Mod.ModType.Local;
            mod.m_bIsReady = true;
            mod.m_Location = GetModsFolder(mode);
            mod.m_name = Path.GetFileNameWithoutExtension(filePath);
            mod.m_description = Path.GetDirectoryName(filePath);
            mod.m_modID = Path.GetFileNameWithoutExtension(filePath);
            // This flag later sets ModViewModel.ModMode, which decides in which mode the mod shows
            // without a warning icon.
            mod.m_requiresExpansion = ModHelpers.IsExpansionMod(filePath);
            mod.m_isContentOnlyMod = ModHelpers.IsContentOnlyMod(filePath);
            return mod;
        }

        private string GetModsFolder(XCOM2Mode mode)
        {
            // LocateDirectories sets both modes in every branch, so this lookup has an entry for
            // any defined mode once it has run.
            return Path.Combine(RootPaths[mode], RelativeModsPath);
        }

        #endregion

        #region Commands implementation

        /// <summary>
        /// The checked state is saved first, even when mods are disabled, so the next start
        /// restores it. A failed ini Write is reported in a message box, and the game is still
        /// launched afterwards.
        /// </summary>
        public void PlayCommandExecute(object context)
        {
            //  Save off the contents of our current mod list model
            SerializeActiveMods();

            if(!DisableMods)
            {
                //  Now write out the data to the XCOM_Game/Default.ini
                ModifyEngineIni();

                //  Save which mods are active in the XCOM_Game/Config/DefaultModOptions.ini
                SetDefaultMods();
            }
            else
            {
                //  Remove any subscribed mods from DefaultModsOptions.ini and DefaultXComEngine.ini
                ClearIniFileSection(Path.Combine(RootConfigPath, DefaultModOptionsFile), XComModOptionsIniSection);
                // Uses GameConfigPath directly, without ModifyEngineIni's fallback to
                // DefaultEngine.ini when XComEngine.ini is missing.
                ClearIniFileSection(Path.Combine(GameConfigPath, DefaultXComEngineFile), DownloadableContentEnumeratorIniSection);
            }

            //  Run the game
            Launcher.LaunchGame(GameExecutablePath);

        }

        /// <summary>
        /// The old file is deleted first because File.OpenWrite does not truncate, and a shorter
        /// XML would otherwise leave stale bytes after its end. Each mod's ModData and description
        /// are stashed and blanked so they are not written, and the finally block restores them
        /// even if serialization throws. Any failure is reported, and play continues.
        /// </summary>
        private void SerializeActiveMods()
        {
            // save out current state
            try
            {
                if (File.Exists(SavedModsLocation))
                {
                    File.Delete(SavedModsLocation);
                }

                // save out current data without description tags
                XmlSerializer serializer = new XmlSerializer(typeof(ModListViewModel));
                using (FileStream writer = File.OpenWrite(SavedModsLocation))
                {
                    IDictionary<ModViewModel, ModDescriptionSaver> saveData = new Dictionary<ModViewModel, ModDescriptionSaver>();
                    foreach (ModViewModel modVM in _modListViewModel.AllMods)
                    {
                        saveData[modVM] = new ModDescriptionSaver(modVM.ModDescription, modVM.ModData);
                        modVM.ModData = null;
                        modVM.ModDescription = string.Empty;
                    }
                    try
                    {
                        // The whole list model is written: CurrentMode, Mods and AllMods. Both
                        // collections hold the same blanked instances, and RestoreEnabledMods
                        // reads back only CurrentMode and AllMods.
                        serializer.Serialize(writer, _modListViewModel);
                    }
                    finally
                    {
                        //  Restore mod data to the model, even when the save fails
                        foreach (ModViewModel modVM in _modListViewModel.AllMods)
                        {
                            modVM.ModData = saveData[modVM].ModData;
                            modVM.ModDescription = saveData[modVM].Description;
                        }
                        saveData.Clear();
                    }
                }
            }
            catch (Exception ex)
            {
                // ex.ToString puts the full exception with its stack trace into the message,
                // unlike the ini errors, which show only ex.Message.
                string errorText = string.Format("Unable to save mod settings.  Settings will not be persistent between runs.  Reason:  {0}", ex.ToString());
                MessageBox.Show(errorText, "File save error!");
            }
        }

        /// <summary>
        /// Does nothing if the file is missing or has no such section; otherwise it empties the
        /// section and writes the file back. Any exception, from reading or from writing, is shown
        /// in a message box and then swallowed.
        /// </summary>
        private void ClearIniFileSection(string iniPath, string iniSection)
        {
            try
            {
                //  Open the destination XCOM_Game/Config/DefaultModOptions.ini
                if (File.Exists(iniPath))
                {
                    IniFile modifiedIni = new IniFile(iniPath);
                    IniSection modSection = modifiedIni.FindSection(iniSection);
                    if(modSection != null)
                    {
                        modifiedIni.ClearSection(iniSection);
                        modifiedIni.Write(iniPath, true, true);
                    }
                }
            }
            catch (Exception ex)
            {
                string errorText = string.Format("Unable to save file \"{0}\".  Reason:  {1}", iniPath, ex.Message);
                MessageBox.Show(errorText, "File save error!");
            }
        }

        private void LocateDirectories()
        {
            //  Determine if the tool is ran in the XCom2-WOTC folder and if so get the path to the rest of the tools
            Assembly executingAssembly = Assembly.GetExecutingAssembly();
            string executablePath = executingAssembly.Location;
            // Four GetDirectoryName calls strip the file name and three folders, so the root is
            // the folder three levels above the assembly's own folder. Example:
            // C:\G\Root\Binaries\Win64\Sub\app.exe gives C:\G\Root.
            string detectedXCOMPath = Path.GetDirectoryName(Path.GetDirectoryName(Path.GetDirectoryName(Path.GetDirectoryName(executablePath))));

            if(IsRunningFromSteam)
            {
                //  Detect whether we're installed along with the expansion.  If so, we must be the XPAC version and we need to find the base game folder.
                string expansionFolder = @"XCOM 2\XCom2-WarOfTheChosen";
                // If the detected root contains the expansion's subfolder path, the launcher sits
                // in the expansion install and the base game is its parent folder. Otherwise the
                // expansion is expected in a subfolder of the base root.
                if(detectedXCOMPath.Contains(expansionFolder))
                {
                    RootPaths[XCOM2Mode.BaseGame] = IsRunningFromSteam ? Path.GetDirectoryName(detectedXCOMPath) : detectedXCOMPath;  //We will be WOTC version, so get back to the path of the parent and find X2
                    RootPaths[XCOM2Mode.Expansion1] = detectedXCOMPath;
                }
                else
                {
                    RootPaths[XCOM2Mode.BaseGame] = detectedXCOMPath;
                    // This is plain concatenation rather than Path.Combine, so it relies on
                    // detectedXCOMPath having no trailing separator, which GetDirectoryName
                    // results normally lack.
                    RootPaths[XCOM2Mode.Expansion1] = detectedXCOMPath + @"\XCom2-WarOfTheChosen\";
                }
            }
            else
            {
                // Stand-alone mode - everything is in the same folder
                RootPaths[XCOM2Mode.BaseGame] = detectedXCOMPath;
                // With one shared root, every path property resolves the same way whatever
                // CurrentMode is.
                RootPaths[XCOM2Mode.Expansion1] = detectedXCOMPath;
            }
        }

        /// <summary>
        /// Prefers XComEngine.ini in the game config folder and falls back to DefaultEngine.ini in
        /// the install config folder. The DownloadableContentEnumerator section is rewritten only
        /// if it already exists; a file without it is left untouched. Only Write is guarded here,
        /// so exceptions while opening the file are not caught in this method.
        /// </summary>
        private void ModifyEngineIni()
        {
            string iniPath = Path.Combine(GameConfigPath, DefaultXComEngineFile);

            // Test for an installed version first
            if (!File.Exists(iniPath))
            {
                // Now test for stand-alone zipped version
                iniPath = Path.Combine(RootConfigPath, DefaultEngineFile);
            }


            //  Open the destination XCOM_Game/Default.ini
            IniFile modifiedIni = new IniFile(iniPath);

            //  Save which mods are active by clearing the DownloadableContentEnumerator section and rewriting it
            string iniSection = DownloadableContentEnumeratorIniSection;
            IniSection modSection = modifiedIni.FindSection(iniSection);
            if (modSection != null)
            {
                modifiedIni.ClearSection(iniSection);

                //  Add our modified mod root directories
                IEnumerable<string> activeModRootDirectories = GetModRootDirectories();
                foreach (string directory in activeModRootDirectories)
                {
                    // One line per folder, for example ModRootDirs=C:\G\Root\XComGame\Mods\ with
                    // the trailing backslash kept.
                    modifiedIni.AddLine(iniSection, string.Format("ModRootDirs={0}", directory));
                }

                //  Save it all out
                try
                {
                    modifiedIni.Write(iniPath, true, true);
                }
                catch (Exception ex)
                {
                    string errorText = string.Format("Unable to save file \"{0}\".  Reason:  {1}", iniPath, ex.Message);
                    MessageBox.Show(errorText, "File save error!");
                }
            }
        }

        /// <summary>
        /// The HashSet drops duplicates, so a root shared by both modes yields a single mods-folder
        /// entry. Both modes' mods folders are always added, followed by the parent of each ready
        /// mod's location.
        /// </summary>
        private IEnumerable<string> GetModRootDirectories()
        {
            //  Figure out which directories we are responsible for putting into the Default.ini file
            ISet<String> modRootDirectories = new HashSet<string>();

            //  Add XCOM2 Mods directories that are helpful
            foreach (XCOM2Mode mode in Enum.GetValues(typeof(XCOM2Mode)))
            {
                modRootDirectories.Add(GetModsFolder(mode));
            }

            //  Add any current directories in the m_modList that are out of our control to the list
            var sources = from mod in m_modList
                          where (mod.m_bIsReady && mod.m_Location != ModsPath)
                          select mod.m_Location;

            foreach (string location in sources)
            {
                //  Cut the mod folder off, leaving just the path to the mods
                string enclosingFolder = Path.GetDirectoryName(location) + Path.DirectorySeparatorChar;     //  Have GetDirectoryName chop off another folder before putting the seperator back on
                // For a location that already ends in a separator, GetDirectoryName only drops
                // that separator. So a local mod's C:\R\XComGame\Mods\ maps back to itself, and
                // the set absorbs it as a duplicate.
                modRootDirectories.Add(enclosingFolder);
            }

            return modRootDirectories;
        }

        /// <summary>
        /// Writes one ActiveMods line, with the ID in quotes, for each checked mod in Mods. Mods
        /// also lists the other mode's mods, so checked mods from that mode are written too. The
        /// section is cleared and rewritten from scratch each time.
        /// </summary>
        private void SetDefaultMods()
        {
            string iniPath = Path.Combine(RootConfigPath, DefaultModOptionsFile);
            //  Open the destination <Install>/Config/DefaultModOptions.ini
            IniFile modifiedIni = new IniFile(iniPath);

            //  Save which mods are active by clearing the XComModOptions section and rewriting it
            string iniSection = XComModOptionsIniSection;
            modifiedIni.ClearSection(iniSection);

            // Add in our active mods list
            foreach (ModViewModel modVM in this.ModListViewModel.Mods.Where( mod => mod.IsChecked))
            {
                // ModData must be non-null here. SerializeActiveMods runs earlier in
                // PlayCommandExecute and restores ModData before returning.
                modifiedIni.AddLine(iniSection, string.Format("ActiveMods=\"{0}\"", modVM.ModData.m_modID));
            }


            //  Save it back to disk
            try
            {
                modifiedIni.Write(iniPath, true, true);
            }
            catch (Exception ex)
            {
                string errorText = string.Format("Unable to save file \"{0}\".  Reason:  {1}", iniPath, ex.Message);
                MessageBox.Show(errorText, "File save error!");
            }
        }

        /// <summary>
        /// Set through SetWindowOwner; until then the settings command does nothing.
        /// </summary>
        private MainWindow _windowOwner;
        public void SetWindowOwner(MainWindow window)
        {
            _windowOwner = window;
        }

        public void QuitCommandExecute(object context)
        {
            Application.Current.Shutdown();
        }
      
        /// <summary>
        /// Rebuilds every ModViewModel, so all checked marks are lost on refresh, while
        /// SelectAllMods keeps its old value. m_modList is replaced too, so the next play uses the
        /// new list for its root folders.
        /// </summary>
        public void RefreshCommandExecute(object context)
        {
            m_modList = GetMods();

            _modListViewModel.UpdateModList(m_modList);
        }

        public void WorkshopCommandExecute(object context)
        {
            Process.Start(WorkshopUrl);
        }

        /// <summary>
        /// Opens the settings dialog modally, owned by the main window, so this call blocks until
        /// the dialog closes.
        /// </summary>
        public void SettingsCommandExecute(object context)
        {
            if(_windowOwner!=null)
            {
                SettingsViewModel settingsVM = new SettingsViewModel();
                SettingsView settingsView = new SettingsView(settingsVM);
                settingsView.Owner = _windowOwner;
                settingsView.ShowDialog();
            }
        }

        /// <summary>
        /// Goes through the CurrentMode setter, so the list is re-filtered and the background
        /// swapped; choosing the mode that is already current does nothing.
        /// </summary>
        public void SelectXCOM2CommandExecute(object context)
        {
            CurrentMode = XCOM2Mode.BaseGame;
        }
        public void SelectExpansionCommandExecute(object context)
        {
            CurrentMode = XCOM2Mode.Expansion1;
        }

        /// <summary>
        /// Both modes get an entry, because the constructor and the CurrentMode setter index this
        /// dictionary by mode.
        /// </summary>
        private void PopulateBackgroundBrushDictionary()
        {
            _backgroundBrushes[XCOM2Mode.BaseGame] = ConstructImageBrush(@"Resources/Images/LauncherBG.png");
            _backgroundBrushes[XCOM2Mode.Expansion1] = ConstructImageBrush(@"Resources/Images/XPACK_Installer_bg.png");
        }

        /// <summary>
        /// Returns null when the URI cannot be built, and a null brush is then stored above.
        /// </summary>
        private ImageBrush ConstructImageBrush(string imagePath) {
            // The pack URI points at an image compiled as a resource into the ModLauncherWPF
            // assembly.
            var uriString = "pack://application:,,,/ModLauncherWPF;component/" + imagePath;
            Uri uri = null;
            if (Uri.TryCreate(uriString, UriKind.Absolute, out uri))
            {
                var image = new BitmapImage(uri);
                return new ImageBrush(image);
            }

            return null;
        }
        #endregion
    }
}

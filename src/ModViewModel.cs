/*
 * Presents one Mod as a list row: it copies the mod's name, description and expansion and
 * content-only flags into properties that raise change notifications, and keeps the Mod itself in
 * ModData. ModMode follows RequiresExpansion, which places the row in its mode. The XmlIgnore
 * marks keep the computed and display-only values out of the saved list.
 */
using ModLauncherLibrary;
using System;
using System.Xml.Serialization;

namespace ModLauncherWPF
{
    public class ModViewModel : SelectableItemViewModel
    {
        public ModViewModel()
        {
            // Needed for serialization
        }

        public ModViewModel(Mod mod)
        {
            ModData = mod;
            // Saved and live names both pass through this line, so restoring compares upper-cased
            // names, and two mods differing only in case match the same saved entry. An empty name
            // becomes the placeholder text.
            ModName = string.IsNullOrEmpty(mod.m_name) ? "<unnamed mod>" : mod.m_name.ToUpper();
            ModDescription = mod.m_description;
            RequiresExpansion = mod.m_requiresExpansion;
            IsContentOnlyMod = mod.m_isContentOnlyMod;
            // IsSelected is the base class's list-selection flag, separate from IsChecked, which
            // marks the mod as active.
            IsSelected = false;
        }

        private bool _isChecked = false;
        /// <summary>
        /// This flag decides which mods SetDefaultMods writes as active and which
        /// RestoreEnabledMods restores.
        /// </summary>
        public bool IsChecked
        {
            get { return _isChecked; }
            set {
                if (_isChecked != value)
                {
                    _isChecked = value;
                    OnPropertyChanged("IsChecked");
                }
            }
        }

        #region Data model bindings

        //  Ui Model
        private string _modName;
        public string ModName
        {
            get { return _modName; }
            set
            {
                if(_modName != value)
                {
                    _modName = value;
                    OnPropertyChanged("ModName");
                }
            }
        }

        private string _modDescription;
        public string ModDescription
        {
            get { return _modDescription; }
            set
            {
                if (_modDescription != value)
                {
                    _modDescription = value;
                    OnPropertyChanged("ModDescription");
                }
            }
        }

        private bool _requiresExpansion = false;
        public bool RequiresExpansion
        {
            get { return _requiresExpansion; }
            set
            {
                if (_requiresExpansion == value)
                    return;

                _requiresExpansion = value;
                this.OnPropertyChanged("RequiresExpansion");
            }
        }
        #endregion

        #region data for XML (de)Serialization

        // Data Model
        public Mod ModData { get; set; }

        /// <summary>
        /// Reads through ModData, so it throws while ModData is null, as it is during
        /// SerializeActiveMods; XmlIgnore keeps the serializer from reading it.
        /// </summary>
        [XmlIgnore]
        public bool IsSteamMod { get { return ModData.m_modType == Mod.ModType.Subscribed; } }

        #endregion

        /// <summary>
        /// There are only two outcomes: mods that require the expansion belong to Expansion1, and
        /// all others to BaseGame.
        /// </summary>
        [XmlIgnore]
        public XCOM2Mode ModMode { get { if (RequiresExpansion) return XCOM2Mode.Expansion1; else return XCOM2Mode.BaseGame; } }

        private bool _isContentOnlyMod = false;
        [XmlIgnore]
        public bool IsContentOnlyMod
        {
            get {  return _isContentOnlyMod; }
            set
            {
                if (_isContentOnlyMod == value)
                    return;

                _isContentOnlyMod = value;
                OnPropertyChanged("IsContentOnlyMod");
            }
        }

        /// <summary>
        /// FilterModList in ModListViewModel sets this when the row's ModMode differs from the
        /// list's mode.
        /// </summary>
        private bool _showWarningIcon = false;
        [XmlIgnore]
        public bool ShowWarningIcon
        {
            get { return _showWarningIcon; }
            set
            {
                if (_showWarningIcon == value)
                    return;

                _showWarningIcon = value;
                OnPropertyChanged("ShowWarningIcon");
            }
        }

        [XmlIgnore]
        public string ModContentWarning { get { return Localizer.Localize("ModWarning"); } }


    }
}

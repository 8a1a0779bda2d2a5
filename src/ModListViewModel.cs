/*
 * Wraps each Mod in a ModViewModel held in AllMods and republishes them through Mods, a collection
 * rebuilt whenever the mode changes or the list is refreshed. Mods always holds every entry: those
 * whose ModMode differs from CurrentMode get the warning icon and are sorted after the matching
 * ones. The same type doubles as the saved XML format read and written by MainWindowViewModel.
 */
using ModLauncherLibrary;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace ModLauncherWPF
{
    /// <summary>
    /// Keeps every mod in AllMods and shows them in Mods ordered for the current mode. The
    /// parameterless constructor and public setters are there so XmlSerializer can rebuild it.
    /// </summary>
    public class ModListViewModel : Notifier
    {
        public ModListViewModel()
        {
            // Needed for serialization
        }

        /// <summary>
        /// Writes the field directly, bypassing the CurrentMode setter, and then filters once.
        /// </summary>
        public ModListViewModel(IEnumerable<Mod> mods, XCOM2Mode currentMode)
        {
            _currentMode = currentMode;

            foreach(Mod mod in mods)
            {
                _allMods.Add(new ModViewModel(mod));
            }

            // Shown as a mode switch shows them: every mod, the other mode's flagged and last.
            FilterModList(currentMode);
        }

        private ObservableCollection<ModViewModel> _mods = new ObservableCollection<ModViewModel>();
        /// <summary>
        /// Replaced with a new collection rather than edited in place, so the Mods PropertyChanged
        /// is what makes bound lists reload.
        /// </summary>
        public ObservableCollection<ModViewModel> Mods
        {
            get { return _mods; }
            set {
                if (_mods != value)
                {
                    _mods = value;
                    OnPropertyChanged("Mods");
                }
            }
        }

        private List<ModViewModel> _allMods = new List<ModViewModel>();
        /// <summary>
        /// Unlike Mods, this setter raises no change notification.
        /// </summary>
        public List<ModViewModel> AllMods
        {
            get { return _allMods; }
            set {
                if (_allMods == value)
                    return;

                _allMods = value;
            }
        }


        private XCOM2Mode _currentMode;
        public XCOM2Mode CurrentMode
        {
            get { return _currentMode; }
            set
            {
                if (_currentMode == value)
                    return;

                _currentMode = value;
                FilterModList(_currentMode);
            }
        }

        /// <summary>
        /// Builds fresh view models, so checked state from the old entries is not carried over.
        /// </summary>
        public void UpdateModList(IEnumerable<Mod> mods)
        {
            AllMods.Clear();
            foreach (Mod mod in mods)
            {
                AllMods.Add(new ModViewModel(mod));
            }

            FilterModList(CurrentMode);
        }

        private void FilterModList(XCOM2Mode mode)
        {
            List<ModViewModel> newMods = new List<ModViewModel>();
            foreach (ModViewModel modVM in _allMods)
            {
                if (modVM.ModMode == CurrentMode)
                {
                    modVM.ShowWarningIcon = false;
                    newMods.Add(modVM);
                }
                else
                {
                    modVM.ShowWarningIcon = true;
                    newMods.Add(modVM);
                }
            }

            // resort list
            ObservableCollection<ModViewModel> modCollection = new ObservableCollection<ModViewModel>(from modVM in newMods orderby modVM.ShowWarningIcon select modVM);
            Mods = modCollection;
        }
    }
}

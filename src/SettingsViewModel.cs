/*
 * Backs the settings dialog that MainWindowViewModel opens modally. It exposes one reset command,
 * built on first read and cached, whose handler only shows a message box.
 */
using System.Windows;
using System.Windows.Input;

namespace ModLauncherWPF
{
    public class SettingsViewModel : Notifier
    {
        private DelegateCommand _resetToDefaultCommand;
        public ICommand ResetToDefaultCommand
        {
            get
            {
                if(_resetToDefaultCommand == null)
                {
                    _resetToDefaultCommand = new DelegateCommand(ExecuteResetToDefaultCommand);
                }
                return _resetToDefaultCommand;
            }
        }

        public SettingsViewModel()
        {

        }

        public void AcceptChanges()
        {
        }

        public void CancelChanges()
        {
        }

        public void ExecuteResetToDefaultCommand(object context)
        {
            MessageBox.Show("Implement me!", "Not Yet Implemented!", MessageBoxButton.OK, MessageBoxImage.Hand);
        }
    }
}

/*
 * Shows a settings window bound to the SettingsViewModel supplied by the caller. Cancel tells the
 * view model to discard changes and Accept tells it to apply them, and both then close the window.
 */
namespace ModLauncherWPF
{
    using System.Windows;
    using System.Windows.Input;

    /// <summary>
    /// Interaction logic for SettingsView.xaml
    /// </summary>
    public partial class SettingsView : Window
    {
        private SettingsViewModel ViewModel => (SettingsViewModel)this.DataContext;

        public SettingsView(SettingsViewModel viewModel)
        {
            this.InitializeComponent();
            this.DataContext = viewModel;
        }

        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove works only while the left button is down, so it is called from this
            // handler.
            this.DragMove();
        }

        private void cancelButton_Click(object sender, RoutedEventArgs e)
        {
            // The view model is told before Close so that changes are discarded or applied while
            // the window is still open.
            ViewModel.CancelChanges();
            this.Close();
        }

        private void acceptButton_Click(object sender, RoutedEventArgs e)
        {
            ViewModel.AcceptChanges();
            this.Close();
        }
    }
}

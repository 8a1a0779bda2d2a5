using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace ModLauncherWPF
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();

            // DataContext is created by the window's XAML, so the owner can only be set after
            // InitializeComponent.
            MainWindowViewModel viewModel = DataContext as MainWindowViewModel;
            if (viewModel != null)
            {
                viewModel.SetWindowOwner(this);
            }
        }
        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DragMove(); // Allow dragging this GUI window around via the mouse + press left button
        }

        // Keep anything from being 'selected' as we don't really do anything with it now that things are enabled by default
        private void modListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Resetting the index undoes every selection at once, so the list never shows an item
            // as selected.
            modListBox.SelectedIndex = -1;
        }

        private void playButton_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // Moves focus off the play button when the mouse leaves it, so it does not stay in its
            // focused look.
            if (playButton.IsFocused) workshopButton.Focus(); // Yes this check does appear to be needed
        }
    }
}

/*
 * Gives a user control an XCOMRectangleViewModel as its DataContext, so its outline points follow
 * the control's size. Once loaded, it subscribes to the parent window's Closing event. On closing
 * it disposes the view model, clears the DataContext and unsubscribes.
 */
using System.Windows;
using System.Windows.Controls;

namespace ModLauncherWPF
{
    /// <summary>
    /// Interaction logic for XCOMRectangle_PlayButton.xaml
    /// </summary>
    public partial class XCOMRectangle_PlayButton : UserControl
    {
        public XCOMRectangle_PlayButton()
        {
            InitializeComponent();

            DataContext = new XCOMRectangleViewModel(this);
            Loaded += HandleLoaded;
        }

        private void HandleLoaded(object sender, RoutedEventArgs e)
        {
            // The parent window is only reachable after loading, so the subscription waits until
            // then.
            Window parentWindow = Window.GetWindow(this);

            if (parentWindow != null)
            {
                parentWindow.Closing += HandleParentWindowClosing;
            }

            Loaded -= HandleLoaded;
        }

        private void HandleParentWindowClosing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            XCOMRectangleViewModel ourDataContext = DataContext as XCOMRectangleViewModel;
            if (ourDataContext != null)
            {
                ourDataContext.Dispose();
                DataContext = null;
            }

            Window parentWindow = sender as Window;
            if (parentWindow != null)
            {
                parentWindow.Closing -= HandleParentWindowClosing;
            }
        }
    }
}

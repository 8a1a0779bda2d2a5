namespace ModLauncherWPF
{
    using System.ComponentModel;

    /// <summary>
    /// Base of the view models: raises PropertyChanged so bindings pick up new values.
    /// </summary>
    public class Notifier : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}

/*
 * Base class for list rows that adds an IsSelected flag raising change notifications; XmlIgnore
 * keeps the selection out of saved mod lists.
 */
using System.Xml.Serialization;

namespace ModLauncherWPF
{
    public class SelectableItemViewModel : Notifier
    {
        public SelectableItemViewModel()
        {
            IsSelected = false;
        }

        public SelectableItemViewModel(bool isSel)
        {
            IsSelected = isSel;
        }

        private bool _isSelected;
        [XmlIgnore]
        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                if (_isSelected != value)
                {
                    _isSelected = value;
                    this.OnPropertyChanged("IsSelected");
                }
            }
        }
    }
}

using System.ComponentModel;

namespace IxnoVio
{
    /// <summary>
    /// Row model for one available update; raises PropertyChanged only for IsSelected, so edits to
    /// the other properties after binding are not reflected in the UI.
    /// </summary>
    public class UpdateItem : INotifyPropertyChanged
    {
        private bool _isSelected;
        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                // Raises the event even when the value is unchanged.
                _isSelected = value;
                OnPropertyChanged(nameof(IsSelected));
            }
        }
        public string Name { get; set; }
        public string Id { get; set; }
        public string CurrentVersion { get; set; }
        public string AvailableVersion { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}

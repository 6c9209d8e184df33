using GalaSoft.MvvmLight;

namespace Mind.Tricks.Excel.UI.Models
{
    /// <summary>
    /// A value shown with a check box in a dialog list; the box follows IsSelected when it is set
    /// in code.
    /// </summary>
    public class SelectableObject<T> : ObservableObject
    {
        private bool _isSelected;

        public T Value { get; set; }

        public bool IsSelected
        {
            get => _isSelected;
            set => Set(ref _isSelected, value);
        }
    }
}

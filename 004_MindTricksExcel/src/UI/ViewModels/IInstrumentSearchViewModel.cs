using System.Windows;
using GalaSoft.MvvmLight.Command;

namespace Mind.Tricks.Excel.UI.ViewModels
{
    /// <summary>The commands the instrument search dialog's buttons call.</summary>
    public interface IInstrumentSearchViewModel
    {
        RelayCommand SearchCommand { get; }

        RelayCommand SelectAllCommand { get; }

        RelayCommand<Window> InsertCommand { get; }
    }
}

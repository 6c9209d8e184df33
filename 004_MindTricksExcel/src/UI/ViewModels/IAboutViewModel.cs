using System.Windows;
using GalaSoft.MvvmLight.Command;

namespace Mind.Tricks.Excel.UI.ViewModels
{
    /// <summary>The commands the about dialog's buttons call.</summary>
    public interface IAboutViewModel
    {
        RelayCommand CheckUpdateCommand { get; }

        RelayCommand CloseMessageCommand { get; }

        RelayCommand<Window> CloseCommand { get; }

        RelayCommand<Window> PerformUpgradeCommand { get; }
    }
}

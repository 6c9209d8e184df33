/*
 * Shows the available instruments window, with the given instrument search view model as the data
 * context for its bindings.
 */
using System.Windows;
using Mind.Tricks.Excel.UI.ViewModels;

namespace Mind.Tricks.Excel.UI
{
    public partial class AvailableInstrumentsDialog : Window
    {
        public AvailableInstrumentsDialog(IInstrumentSearchViewModel viewModel)
        {
            InitializeComponent();
            DataContext = viewModel;
        }
    }
}

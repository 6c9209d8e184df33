/*
 * Shows the about window, with the given view model as the data context for its bindings.
 */
using System.Windows;
using Mind.Tricks.Excel.UI.ViewModels;

namespace Mind.Tricks.Excel.UI
{
    public partial class AboutDialog : Window
    {
        public AboutDialog(IAboutViewModel viewModel)
        {
            InitializeComponent();
            DataContext = viewModel;
        }
    }
}

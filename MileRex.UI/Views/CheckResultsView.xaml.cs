/*
 * Code-behind for the check results view: when a CheckResultsViewModel becomes the DataContext,
 * the view gives it a delegate that puts text on the system clipboard.
 */
using MileRex.ViewModels;
using System.Windows;
using System.Windows.Controls;

namespace MileRex.UI.Views
{
    public partial class CheckResultsView : UserControl
    {
        public CheckResultsView()
        {
            InitializeComponent();
            DataContextChanged += CheckResultsView_DataContextChanged;
        }

        private void CheckResultsView_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (DataContext is CheckResultsViewModel viewModel)
                viewModel.CopyToClipboard = CopyToClipboard;
        }

        private void CopyToClipboard(string value)
        {
            try
            {
                // Opening the clipboard can throw if another process holds it; the empty catch
                // drops that, and the type check skips copying once the DataContext has changed.
                if(DataContext is CheckResultsViewModel)
                    Clipboard.SetDataObject(value);
            }
            catch { }
        }
    }
}

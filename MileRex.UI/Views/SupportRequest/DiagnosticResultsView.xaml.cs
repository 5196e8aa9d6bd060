/*
 * Code-behind for the diagnostic results view of a support request: whenever the DataContext
 * becomes a DiagnosticResultsViewModel, the view assigns it a delegate that copies text to the
 * system clipboard.
 */
using MileRex.ViewModels;
using MileRex.ViewModels.SupportRequest;
using System.Windows;
using System.Windows.Controls;

namespace MileRex.UI.Views.SupportRequest
{
    public partial class DiagnosticResultsView : UserControl
    {
        public DiagnosticResultsView()
        {
            InitializeComponent();
            DataContextChanged += DiagnosticResultsView_DataContextChanged;
        }

        /// <summary>
        /// Runs on every DataContext change, so each newly bound view model gets the delegate.
        /// </summary>
        private void DiagnosticResultsView_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (DataContext is DiagnosticResultsViewModel viewModel)
                viewModel.CopyToClipboard = CopyToClipboard;
        }

        private void CopyToClipboard(string value)
        {
            try
            {
                // Copies only while the matching view model is bound; clipboard exceptions are
                // dropped by the empty catch.
                if (DataContext is DiagnosticResultsViewModel)
                    Clipboard.SetDataObject(value);
            }
            catch { }
        }
    }
}

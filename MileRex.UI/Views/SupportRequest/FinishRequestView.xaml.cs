/*
 * Code-behind for the support request finish view; its click handler copies the request body to
 * the clipboard.
 */
using MileRex.ViewModels;
using MileRex.ViewModels.SupportRequest;
using System.Windows;
using System.Windows.Controls;

namespace MileRex.UI.Views.SupportRequest
{  
    public partial class FinishRequestView : UserControl
    {
        public FinishRequestView()
        {
            InitializeComponent();
        }

        private void CopyToClipboardClick(object sender, RoutedEventArgs e)
        {
            try
            {
                // The text copied is what SupportRequestParameters.BuildBody(false) returns; any
                // exception from building or copying is swallowed.
                if (DataContext is FinishRequestViewModel requestViewModel)
                    Clipboard.SetDataObject(requestViewModel.SupportRequestParameters.BuildBody(false));
            }
            catch { }
        }
    }
}

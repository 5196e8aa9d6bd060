/*
 * Code-behind for the finish view: once a FinishViewModel is the DataContext, the view hands it a
 * clipboard-copy delegate to call.
 */
using MileRex.ViewModels;
using System.Windows;
using System.Windows.Controls;

namespace MileRex.UI.Views
{
    public partial class FinishView : UserControl
    {
        public FinishView()
        {
            InitializeComponent();
            DataContextChanged += FinishView_DataContextChanged;
        }

        private void FinishView_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (DataContext is FinishViewModel viewModel)
                viewModel.CopyToClipboard = CopyToClipboard;
        }

        /// <summary>
        /// Clipboard errors are swallowed by the empty catch, and no copy happens unless a
        /// FinishViewModel is still bound.
        /// </summary>
        private void CopyToClipboard(string value)
        {
            try
            {
                if (DataContext is FinishViewModel)
                    Clipboard.SetDataObject(value);
            }
            catch { }
        }
    }
}

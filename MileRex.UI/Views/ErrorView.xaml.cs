/*
 * Code-behind for the error view; it only loads its XAML markup.
 */
using System.Windows.Controls;

namespace MileRex.UI.Views
{
    public partial class ErrorView : UserControl
    {
        public ErrorView()
        {
            InitializeComponent();
        }
    }
}

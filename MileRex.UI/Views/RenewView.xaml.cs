/*
 * Code-behind for the renew view; it only loads its XAML markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace MileRex.UI.Views
{    
    public partial class RenewView : UserControl
    {
        public RenewView()
        {
            InitializeComponent();
        }
    }
}

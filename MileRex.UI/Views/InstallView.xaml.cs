/*
 * Code-behind for the install view; it only loads its XAML markup.
 */
using System.Windows.Controls;

namespace MileRex.UI.Views
{    
    public partial class InstallView : UserControl
    {
        public InstallView()
        {
            InitializeComponent();
        }
    }
}

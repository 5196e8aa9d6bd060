/*
 * Code-behind for the exec view; it only loads its XAML markup.
 */
using System.Windows.Controls;

namespace MileRex.UI.Views
{   
    public partial class ExecView : UserControl
    {
        public ExecView()
        {
            InitializeComponent();
        }
    }
}

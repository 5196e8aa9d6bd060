/*
 * Code-behind for the select program view; it only loads XAML markup.
 */
using System.Windows.Controls;

namespace MileRex.UI.Views.SupportRequest
{
    
    public partial class SelectProgramView : UserControl
    {
        public SelectProgramView()
        {
            InitializeComponent();
        }
    }
}

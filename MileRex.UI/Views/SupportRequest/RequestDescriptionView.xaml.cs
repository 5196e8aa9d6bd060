/*
 * Code-behind for the request description view; it only loads XAML markup.
 */
using System.Windows.Controls;

namespace MileRex.UI.Views.SupportRequest
{   
    public partial class RequestDescriptionView : UserControl
    {
        public RequestDescriptionView()
        {
            InitializeComponent();
        }
    }
}

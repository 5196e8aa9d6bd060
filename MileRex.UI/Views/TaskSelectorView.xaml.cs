/*
 * Code-behind for the task selector view: two mouse handlers open and close an image's ToolTip by
 * hand, doing nothing when the sender is not an Image or its ToolTip is not a ToolTip object.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace MileRex.UI.Views
{
    /// <summary>
    /// Interaction logic for TaskSelectorView.xaml
    /// </summary>
    public partial class TaskSelectorView : UserControl
    {
        public TaskSelectorView()
        {
            InitializeComponent();
        }
        
        /// <summary>
        /// Opens the image's tooltip when a mouse button event arrives, rather than waiting for
        /// hover.
        /// </summary>
        private void ImageShowTooltip(object sender, MouseButtonEventArgs e)
        {
            if (sender is not Image image)
                return;

            if (image.ToolTip is not ToolTip toolTip)
                return;

            // An existing placement target is kept; otherwise the tooltip is anchored to the
            // clicked image before it opens.
            toolTip.PlacementTarget ??= image;
            toolTip.IsOpen = true;
        }
        /// <summary>
        /// Closes the tooltip that the button handler opened.
        /// </summary>
        private void HideTooltip(object sender, MouseEventArgs e)
        {
            if (sender is not Image image)
                return;

            if (image.ToolTip is not ToolTip toolTip)
                return;

            toolTip.IsOpen = false;
        }
    }
}

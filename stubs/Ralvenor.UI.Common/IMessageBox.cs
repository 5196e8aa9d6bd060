// Stand-in for the maker's library Ralvenor.UI.Common (not available): the message box service.
using MileRex.Model.Shared.MessageBox;
using Ralvenor.Model.Shared.Enums;

namespace Ralvenor.UI.Common.Abstractions
{
    public interface IMessageBox
    {
        /// <returns>The button the user pressed</returns>
        Task<MessageBoxButton> ShowAsync(string text, string caption, MessageBoxIcon icon, nint ownerHandle, params MessageBoxButton[] buttons);

        /// <returns>False and the given path when the user cancels, else true and the chosen folder</returns>
        Task<KeyValuePair<bool, string>> BrowseFolderAsync(string selectedPath, string description, bool showNewFolderButton);
    }
}

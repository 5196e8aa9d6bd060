using MileRex.Model.Shared.MessageBox;
using Ralvenor.Model.Shared.Enums;

namespace MileRex.Model.Shared.UIInteraction
{
    /// <summary>
    /// Asks the user.
    /// </summary>
    public interface IUserQuestionsHandler
    {
        /// <summary>
        /// Shows a question with the given buttons.
        /// </summary>
        /// <param name="topmost">Keeps the question above other windows</param>
        /// <param name="defaultButton">The answer when the user closes the question without a button</param>
        Task<MessageBoxButton> AskUserNewAsync(string text, string caption, MessageBoxIcon icon, List<MessageBoxButton> buttons,
            bool topmost, nint ownerHandle, MessageBoxButton defaultButton);

        /// <summary>
        /// Lets the user choose a folder.
        /// </summary>
        /// <returns>False and the given path when the user cancels, else true and the chosen folder</returns>
        Task<KeyValuePair<bool, string>> BrowseFolderAsync(string selectedPath, string description, bool showNewFolderButton, nint ownerHandle);
    }
}

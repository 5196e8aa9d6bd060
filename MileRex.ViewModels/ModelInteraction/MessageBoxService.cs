using MileRex.Model.Shared.MessageBox;
using MileRex.Model.Shared.UIInteraction;
using Ralvenor.Model.Shared.Enums;
using Ralvenor.UI.Common.Abstractions;

namespace MileRex.ViewModels.ModelInteraction
{
    /// <summary>
    /// Messages and folder choice of the view models, asked through the questions handler.
    /// </summary>
    public class MessageBoxService : IMessageBox
    {
        private readonly UIInteractionClass _uiInteraction;

        public MessageBoxService(UIInteractionClass uiInteraction)
        {
            _uiInteraction = uiInteraction;
        }

        /// <summary>
        /// Closing the message without a button answers with the last button.
        /// </summary>
        public Task<MessageBoxButton> ShowAsync(string text, string caption, MessageBoxIcon icon, nint ownerHandle, params MessageBoxButton[] buttons) =>
            _uiInteraction.UserQuestionsHandler.AskUserNewAsync(text, caption, icon, buttons.ToList(), false, ownerHandle, buttons.Last());

        public Task<KeyValuePair<bool, string>> BrowseFolderAsync(string selectedPath, string description, bool showNewFolderButton) =>
            _uiInteraction.UserQuestionsHandler.BrowseFolderAsync(selectedPath, description, showNewFolderButton, 0);
    }
}

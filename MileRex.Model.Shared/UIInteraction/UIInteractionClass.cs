using MileRex.Model.Shared.UIInteraction.MessagesHandler;

namespace MileRex.Model.Shared.UIInteraction
{
    /// <summary>
    /// How the installer talks to the user: progress of the running task, questions, and the
    /// messages the task leaves.
    /// </summary>
    public class UIInteractionClass
    {
        public UIInteractionClass(IProgressInteraction progressInteraction, IUserQuestionsHandler userQuestionsHandler)
        {
            ProgressInteraction = progressInteraction;
            UserQuestionsHandler = userQuestionsHandler;
        }

        public IProgressInteraction ProgressInteraction { get; }

        public IUserQuestionsHandler UserQuestionsHandler { get; }

        public ResultMessagesHandler ResultMessagesHandler { get; } = new ResultMessagesHandler();
    }
}

namespace MileRex.Model.Shared.UIInteraction.MessagesHandler
{
    /// <summary>
    /// The messages that the tasks leave for the finish step.
    /// </summary>
    public class ResultMessagesHandler
    {
        public List<ResultMessage> Messages { get; } = new List<ResultMessage>();

        public bool ContainsErrors => Messages.Any(m => m.IsError);

        public void AddError(string message) => Messages.Add(new ResultMessage(message, true));
    }
}

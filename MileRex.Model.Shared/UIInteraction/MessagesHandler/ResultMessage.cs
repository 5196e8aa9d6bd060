namespace MileRex.Model.Shared.UIInteraction.MessagesHandler
{
    public class ResultMessage
    {
        public ResultMessage(string message, bool isError)
        {
            Message = message;
            IsError = isError;
        }

        public string Message { get; }

        public bool IsError { get; }
    }
}

using MileRex.CheckVersion.ErrorResults;

namespace MileRex.ViewModels.ModelViewModels
{
    /// <summary>
    /// A line of the diagnostic results: an error, or an information such as "no errors found".
    /// </summary>
    public class CheckVerErrorViewModel
    {
        public CheckVerErrorViewModel(CheckVerError error) : this(error.GetMessage(), false)
        {
        }

        public CheckVerErrorViewModel(string message, bool isInfo)
        {
            Message = message;
            IsInfo = isInfo;
        }

        public string Message { get; }

        public bool IsInfo { get; }
    }
}

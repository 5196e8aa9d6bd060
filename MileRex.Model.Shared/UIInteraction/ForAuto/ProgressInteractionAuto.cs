using NLog;

namespace MileRex.Model.Shared.UIInteraction.ForAuto
{
    /// <summary>
    /// Progress without a progress view: each step goes to the log.
    /// </summary>
    public class ProgressInteractionAuto : IProgressInteraction
    {
        private static readonly Logger _logger = LogManager.GetCurrentClassLogger();

        public void ReportStep(string text) => _logger.Info(text);
    }
}

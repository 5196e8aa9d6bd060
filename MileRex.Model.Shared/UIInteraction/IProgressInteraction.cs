namespace MileRex.Model.Shared.UIInteraction
{
    /// <summary>
    /// Receives each step of a running task.
    /// </summary>
    public interface IProgressInteraction
    {
        void ReportStep(string text);
    }
}

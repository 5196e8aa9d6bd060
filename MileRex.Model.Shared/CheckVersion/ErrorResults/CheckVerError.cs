namespace MileRex.CheckVersion.ErrorResults
{
    /// <summary>
    /// An error of the version check. It lives here, beside ExecutionSetupParameters that carries
    /// the check's errors; the check and its errors are in MileRex.Model.
    /// </summary>
    public abstract class CheckVerError
    {
        public abstract string GetMessage();
    }
}

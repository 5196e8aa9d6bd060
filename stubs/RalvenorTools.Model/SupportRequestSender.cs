// Stand-in for the maker's library RalvenorTools.Model (not available): it stands in for the
// support mail server by writing each request into an outbox folder.
namespace RalvenorTools.Model.SupportRequest
{
    public class SupportRequestSender
    {
        public static string OutboxFolder =>
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Ralvenor", "Outbox");

        private readonly SupportRequestParameters _parameters;

        public SupportRequestSender(SupportRequestParameters parameters)
        {
            _parameters = parameters;
        }

        /// <returns>0 when the request is sent, else an error code</returns>
        public async Task<int> Send()
        {
            try
            {
                Directory.CreateDirectory(OutboxFolder);
                await File.WriteAllTextAsync(Path.Combine(OutboxFolder, $"request_{DateTime.Now:yyyyMMdd_HHmmss_fffffff}.txt"), _parameters.BuildBody(true));
                return 0;
            }
            catch (IOException e)
            {
                return e.HResult;
            }
        }
    }
}

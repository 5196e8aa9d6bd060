// Stand-in for the maker's library RalvenorTools.Model (not available): a support request.
namespace RalvenorTools.Model.SupportRequest
{
    /// <summary>
    /// A request to the support service. A new request starts with the contact details that the
    /// last one saved.
    /// </summary>
    public class SupportRequestParameters
    {
        public static string ContactsFileName =>
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Ralvenor", "SupportContacts.txt");

        public SupportRequestParameters()
        {
            if (File.Exists(ContactsFileName))
            {
                string[] lines = File.ReadAllLines(ContactsFileName);
                if (lines.Length == 5)
                    (FIO, Company, City, Email, Phone) = (lines[0], lines[1], lines[2], lines[3], lines[4]);
            }
        }

        public string FIO { get; set; }
        public string Company { get; set; }
        public string City { get; set; }
        public string Email { get; set; }
        public string Phone { get; set; }
        public string ProgramName { get; set; }
        public string ProgramVersion { get; set; }
        public string Description { get; set; }
        /// <summary>
        /// The diagnostic found errors of the installation.
        /// </summary>
        public bool WereErrors { get; set; }

        /// <summary>
        /// Keeps the contact details for the next request.
        /// </summary>
        public void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(ContactsFileName));
            File.WriteAllLines(ContactsFileName, new[] { FIO, Company, City, Email, Phone });
        }

        /// <summary>
        /// The text of the request; the contact details only when asked for.
        /// </summary>
        public string BuildBody(bool withContactDetails)
        {
            string body = $"Программа: {ProgramName} {ProgramVersion}{Environment.NewLine}" +
                          $"Ошибки целостности: {(WereErrors ? "найдены" : "не найдены")}{Environment.NewLine}" +
                          $"Описание проблемы:{Environment.NewLine}{Description}{Environment.NewLine}";
            return withContactDetails
                ? body + $"ФИО: {FIO}{Environment.NewLine}Организация: {Company}{Environment.NewLine}Город: {City}{Environment.NewLine}" +
                  $"E-mail: {Email}{Environment.NewLine}Телефон: {Phone}{Environment.NewLine}"
                : body;
        }
    }
}

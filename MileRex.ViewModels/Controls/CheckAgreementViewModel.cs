/*
 * Loads the licence text for the agreement page and tracks whether the user accepted it, telling
 * the owning step after each change.
 */
using Ralvenor.UI.Common.Abstractions;
using Ralvenor.UI.Common.ViewModels;

namespace MileRex.ViewModels.Controls
{
    /// <summary>
    /// The licence agreement of the distribution (its license.txt) and the user's consent.
    /// </summary>
    public class CheckAgreementViewModel : ViewModelExt
    {
        private readonly Action _onChanged;
        private bool _userApprovedAgreement;

        public CheckAgreementViewModel(string setupDirectory, string installDirectory, Action onChanged, IMessageBox messageBoxService, nint ownerHandle)
        {
            _onChanged = onChanged;
            // The distribution folder is tried before the install folder; when neither holds
            // license.txt, the text stays empty.
            string fileName = new[] { setupDirectory, installDirectory }.Where(m => !string.IsNullOrEmpty(m))
                .Select(m => Path.Combine(m, "license.txt")).FirstOrDefault(File.Exists);
            AgreementText = fileName == null ? string.Empty : File.ReadAllText(fileName);
        }

        public string AgreementText { get; }

        public bool UserApprovedAgreement
        {
            get => _userApprovedAgreement;
            set
            {
                _userApprovedAgreement = value;
                OnPropertyChanged(nameof(UserApprovedAgreement));
                // Called after the change notification; a null callback is skipped.
                _onChanged?.Invoke();
            }
        }
    }
}

/*
 * Collects contact details for a support request, and every bound property reads and writes a
 * shared SupportRequestParameters object directly. Next stays disabled until FIO, Company and
 * Email each hold non-whitespace text; City and Phone are optional. On Next the parameters are
 * saved first, then a send is attempted, then the finish step opens with the same parameters,
 * whether or not the send succeeded.
 */
using MileRex.ViewModels.Base;
using MileRex.ViewModels.Helpers;
using MileRex.Model.Shared;
using MileRex.Model.Shared.InstallationData;
using MileRex.Model.Shared.MessageBox;
using MileRex.Model.Shared.UIInteraction;
using MileRex.ViewModels.Abstractions;
using MileRex.ViewModels.ModelInteraction;
using Ralvenor.UI.Common.Abstractions;
using RalvenorTools.Model.SupportRequest;

namespace MileRex.ViewModels.SupportRequest
{
    public class ContactDetailsViewModel : SupportRequestSetupStepBaseViewModel
    {
        /// <summary>
        /// Keeps no separate copy of the fields; it is also passed on to FinishRequestViewModel and
        /// to the rebuilt step.
        /// </summary>
        private SupportRequestParameters _supportRequestParameters;

        public ContactDetailsViewModel(MainViewActions mainViewActions, SetupProgramInfo setupProgramInfo, 
          ExecutionSetupParameters executionSetupParameters, UIInteractionClass uiInteraction, IMessageBox messageBoxService
            , SupportRequestParameters supportRequestParameters)
            : base(mainViewActions, setupProgramInfo, executionSetupParameters, uiInteraction, messageBoxService)
        {
            _supportRequestParameters = supportRequestParameters;
            // Prev and Next are shown, but Cancel is hidden on this step.
            ButtonVisiblePrev = ButtonVisibleNext = true;
            ButtonVisibleCancel = false;
        }

        /// <summary>
        /// Whitespace-only text counts as missing. For example, FIO set to "  " blocks Next even
        /// when the base condition allows it.
        /// </summary>
        public override bool NextNotAvailable => base.NextNotAvailable || string.IsNullOrWhiteSpace(FIO) || string.IsNullOrWhiteSpace(Company) || string.IsNullOrWhiteSpace(Email);

        public string FIO
        {
            get => _supportRequestParameters.FIO;
            set
            {
                _supportRequestParameters.FIO = value;
                this.RaisePropertyChanged("FIO");
                // Raised because FIO is one of the three fields NextNotAvailable checks.
                this.RaisePropertyChanged("NextNotAvailable");
            }
        }

        public string Company
        {
            get => _supportRequestParameters.Company;
            set
            {
                _supportRequestParameters.Company = value;
                this.RaisePropertyChanged("Company");
                // Company is required, so changing it can enable or disable Next.
                this.RaisePropertyChanged("NextNotAvailable");
            }
        }

        public string City
        {
            get => _supportRequestParameters.City;
            set
            {
                _supportRequestParameters.City = value;
                // City only notifies about itself, because it takes no part in NextNotAvailable.
                this.RaisePropertyChanged("City");
            }
        }

        public string Email
        {
            get => _supportRequestParameters.Email;
            set
            {
                _supportRequestParameters.Email = value;
                this.RaisePropertyChanged("Email");
                // Email is required, so changing it can enable or disable Next.
                this.RaisePropertyChanged("NextNotAvailable");
            }
        }

        public string Phone
        {
            get => _supportRequestParameters.Phone;
            set
            {
                _supportRequestParameters.Phone = value;
                // Phone is optional, like City, so only its own change is raised.
                this.RaisePropertyChanged("Phone");
            }
        }

        public override string CancelButtonText => ViewModelLocalizer.GetValue("CancelButtonText");

        public override async Task OnClickNext()
        {
            // Save runs on a worker thread and finishes before the send is attempted.
            await Task.Run(()=> _supportRequestParameters.Save());

            // A failed send only shows a message; the move to the finish step below still happens.
            await TrySendMail();

            await Task.Run(()=>
            _mainViewActions.OnNext?.Invoke(new FinishRequestViewModel(_mainViewActions, _setupProgramInfo, _executionSetupParameters,
                _uiInteraction, _messageBoxService, _supportRequestParameters)));
        }

        private async Task TrySendMail()
        {
            // Any non-zero result code is treated as a failure.
            int resCode = await new SupportRequestSender(_supportRequestParameters).Send();

            if(resCode != 0)
            {
                // The dialog text and caption are fixed strings rather than localizer lookups, and
                // the text includes the numeric code.
                await _messageBoxService.ShowAsync("Ошибка отправки запроса в службу технической поддержки." + Environment.NewLine 
                    + $"Код ошибки: {resCode}.", "Не удалось отправить запрос", Ralvenor.Model.Shared.Enums.MessageBoxIcon.Error, _mainViewActions.GetHandle(), MessageBoxButton.OK);
            }
        }

        protected override ISetupStepViewModel CreateViewModelAndFillProps()
        {
            // Reuses the same parameters object, so the entered details survive the rebuild
            // without copying each property.
            return new ContactDetailsViewModel(_mainViewActions, _setupProgramInfo, _executionSetupParameters, _uiInteraction,
                _messageBoxService, _supportRequestParameters);
        }
    }
}

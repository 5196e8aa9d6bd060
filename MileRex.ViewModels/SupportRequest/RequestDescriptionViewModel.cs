/*
 * The problem description is edited directly in the shared SupportRequestParameters, with no field
 * of its own. Every step and copy given that object sees each change at once. Next stays
 * unavailable while the base blocks it or the text is empty or only whitespace. Next leads to the
 * contact details step with the same parameters.
 */
using MileRex.Model.Shared.InstallationData;
using MileRex.Model.Shared.UIInteraction;
using MileRex.ViewModels.Abstractions;
using MileRex.ViewModels.Base;
using Ralvenor.UI.Common.Abstractions;
using RalvenorTools.Model.SupportRequest;

namespace MileRex.ViewModels.SupportRequest
{
    /// <summary>
    /// The description of the problem; it is required.
    /// </summary>
    public class RequestDescriptionViewModel : SupportRequestSetupStepBaseViewModel
    {
        private readonly SupportRequestParameters _supportRequestParameters;

        public RequestDescriptionViewModel(MainViewActions mainViewActions, SetupProgramInfo setupProgramInfo,
            ExecutionSetupParameters executionSetupParameters, UIInteractionClass uiInteraction, IMessageBox messageBoxService,
            SupportRequestParameters supportRequestParameters)
            : base(mainViewActions, setupProgramInfo, executionSetupParameters, uiInteraction, messageBoxService)
        {
            _supportRequestParameters = supportRequestParameters;
            ButtonVisiblePrev = ButtonVisibleNext = ButtonVisibleCancel = true;
        }

        public string Description
        {
            get => _supportRequestParameters.Description;
            set
            {
                // Stored straight into the request, so the text is kept there even if Next is
                // never pressed.
                _supportRequestParameters.Description = value;
                OnPropertyChanged(nameof(Description));
                OnPropertyChanged(nameof(NextNotAvailable));
            }
        }

        /// <summary>
        /// A text of only spaces counts as empty and blocks Next.
        /// </summary>
        public override bool NextNotAvailable => base.NextNotAvailable || string.IsNullOrWhiteSpace(Description);

        public override async Task OnClickNext()
        {
            await Task.Run(() =>
                _mainViewActions.OnNext?.Invoke(new ContactDetailsViewModel(_mainViewActions, _setupProgramInfo, _executionSetupParameters,
                    _uiInteraction, _messageBoxService, _supportRequestParameters)));
        }

        protected override ISetupStepViewModel CreateViewModelAndFillProps()
        {
            // Nothing needs copying, because the copy reads the description from the same object.
            return new RequestDescriptionViewModel(_mainViewActions, _setupProgramInfo, _executionSetupParameters, _uiInteraction,
                _messageBoxService, _supportRequestParameters);
        }
    }
}

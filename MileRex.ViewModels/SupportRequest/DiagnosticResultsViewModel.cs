/*
 * Shows the diagnostic outcome before the user describes the support request. The list comes from
 * ExecutionSetupParameters.CheckVerErrors when any exist; otherwise it holds one entry whose text
 * depends on SupportRequestParameters.WereErrors. The copy and save commands pass the joined
 * messages to an ErrorsTakingHelper that is created on first use. Next hands the same parameter
 * objects to RequestDescriptionViewModel, and Cancel calls the shell's OnCancel.
 */
using MileRex.CheckVersion.ErrorResults;
using MileRex.Model.Shared;
using MileRex.Model.Shared.InstallationData;
using MileRex.Model.Shared.UIInteraction;
using MileRex.ViewModels.Abstractions;
using MileRex.ViewModels.Base;
using MileRex.ViewModels.Helpers;
using MileRex.ViewModels.ModelInteraction;
using MileRex.ViewModels.ModelViewModels;

using Ralvenor.UI.Common.Abstractions;
using Ralvenor.UI.Common.Commands;

using RalvenorTools.Model.SupportRequest;

using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;

namespace MileRex.ViewModels.SupportRequest
{
    /// <summary>
    /// Модель представления для шага запроса в техническую поддержку с результаом диагностики.
    /// </summary>
    public class DiagnosticResultsViewModel : SupportRequestSetupStepBaseViewModel
    {
        private SupportRequestParameters _supportRequestParameters;
        /// <summary>
        /// Created on first use by the ErrorsTakingHelper property and reused after that.
        /// </summary>
        private ErrorsTakingHelper _errorsTakingHelper;

        public DiagnosticResultsViewModel(MainViewActions mainViewActions, SetupProgramInfo setupProgramInfo,
            ExecutionSetupParameters executionSetupParameters, UIInteractionClass uiInteraction, IMessageBox messageBoxService
            , SupportRequestParameters supportRequestParameters)
            : base(mainViewActions, setupProgramInfo, executionSetupParameters, uiInteraction, messageBoxService)
        {
            _supportRequestParameters = supportRequestParameters;

            // Each CheckVerErrors item becomes one CheckVerErrorViewModel, in the same order.
            if (executionSetupParameters.CheckVerErrors.Any())
            {
                ErrorList = new ObservableCollection<CheckVerErrorViewModel>(executionSetupParameters.CheckVerErrors.Select(m=> new CheckVerErrorViewModel(m)));
            }
            else
            {
                // The list is never empty: with no errors it gets one entry built with a second
                // argument of true. WereErrors picks which of the two fixed texts that entry
                // shows.
                ErrorList = new ObservableCollection<CheckVerErrorViewModel>(new[] {new CheckVerErrorViewModel(supportRequestParameters.WereErrors ? "Исправление ошибок целостности успешно завершено." : "Ошибок не обнаружено.", true)});
            }

            // Only Next is shown here, so the user cannot step back to the diagnosis.
            ButtonVisiblePrev = false;
            ButtonVisibleNext = true;
            ButtonVisibleCancel = false;
        }

        // Список ошибок для вывода их на шаг.
        public ObservableCollection<CheckVerErrorViewModel> ErrorList { get; }

        /// <summary>
        /// Были ли ошибки во время диагностики.
        /// </summary>
        public bool ErrorExists => _executionSetupParameters.CheckVerErrors.Any();

        /// <summary>
        /// Были обнаружены и исправлены ошибки.
        /// </summary>
        public bool WereErrorsAndFixed => !ErrorExists && _supportRequestParameters.WereErrors;

        /// <summary>
        /// The cancel caption comes from the localizer rather than from the base class.
        /// </summary>
        public override string CancelButtonText => ViewModelLocalizer.GetValue("CancelButtonText");

        /// <summary>
        /// Cancel is not the default button on this step.
        /// </summary>
        public override bool IsButtonCancelDefault => false;

        /// <summary>
        /// Переход к вводу контактных данных пользователя.
        /// </summary>
        public override async Task OnClickNext()
        {
            // Passes the same parameter objects on, so the description step works on the same
            // request data.
            await Task.Run(() =>
            _mainViewActions.OnNext?.Invoke(new RequestDescriptionViewModel(_mainViewActions, _setupProgramInfo, _executionSetupParameters,
                _uiInteraction, _messageBoxService, _supportRequestParameters)));
        }


        /// <summary>
        /// Calls OnCancel on a worker thread; this class shows no confirmation before doing so.
        /// </summary>
        public async override Task OnClickCancelAsync()
        {
            await Task.Run(() => _mainViewActions.OnCancel?.Invoke());
        }

        protected override ISetupStepViewModel CreateViewModelAndFillProps()
        {
            return new DiagnosticResultsViewModel(_mainViewActions, _setupProgramInfo, _executionSetupParameters, _uiInteraction,
                _messageBoxService, _supportRequestParameters);
        }

        /// <summary>
        /// Both captions come from the Global scope of the localizer.
        /// </summary>
        public string CopyErrorsTitle => ViewModelLocalizer.GetValue("Global", "Copy");
        public string SaveErrorsTitle => ViewModelLocalizer.GetValue("Global", "SaveToFile");

        private ErrorsTakingHelper ErrorsTakingHelper
        {
            get
            {
                // The text is fixed when the helper is first built: ErrorList messages joined with
                // two line breaks. For example, messages A and B become A, a blank line, then B.
                if (_errorsTakingHelper == null)

                    _errorsTakingHelper =
                        new ErrorsTakingHelper(_messageBoxService, _uiInteraction, string.Join(System.Environment.NewLine + System.Environment.NewLine, ErrorList.Select(m=>m.Message)), _mainViewActions.GetHandle());

                return _errorsTakingHelper;
            }
        }

        /// <summary>
        /// Reading this property creates a new RelayCommand each time.
        /// </summary>
        public ICommand CopyErrorsListCommand => new RelayCommand(m => CopyErrorsList());
        /// <summary>
        /// Read each time a copy runs, so an assignment made later is still used.
        /// </summary>
        public Action<string> CopyToClipboard { get; set; }


        private async Task CopyErrorsList()
        {
            // Hands the clipboard writer to the shared helper, which holds the joined error text.
            await ErrorsTakingHelper.CopyErrorsList(CopyToClipboard);
        }

        public ICommand SaveErrorsListCommand => new RelayCommand(m => SaveErrorsList());


        private async Task SaveErrorsList()
        {
            // Saving goes through the same helper instance as copying, so both use identical text.
            await ErrorsTakingHelper.SaveErrorsList();
        }
    }
}

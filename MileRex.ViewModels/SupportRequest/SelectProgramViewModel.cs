/*
 * The installed programs are listed and one is chosen. With an empty list nothing is selected,
 * which blocks Next. OnClickNext replaces this step's program info with the one read from the
 * chosen program's folders. It then starts a new support request for that program and passes it to
 * the diagnostic step.
 */
using MileRex.InstallationData;
using MileRex.Model.Shared.InstallationData;
using MileRex.Model.Shared.ProgramSettings;
using MileRex.Model.Shared.UIInteraction;
using MileRex.ViewModels.Abstractions;
using MileRex.ViewModels.Base;
using Ralvenor.UI.Common.Abstractions;
using RalvenorTools.Model.SupportRequest;

namespace MileRex.ViewModels.SupportRequest
{
    /// <summary>
    /// First step of a support request: the installed program it is about.
    /// </summary>
    public class SelectProgramViewModel : SupportRequestSetupStepBaseViewModel
    {
        private SetupProgramInfo _selectedProgram;

        public SelectProgramViewModel(MainViewActions mainViewActions, SetupProgramInfo setupProgramInfo,
            ExecutionSetupParameters executionSetupParameters, UIInteractionClass uiInteraction, IMessageBox messageBoxService)
            : base(mainViewActions, setupProgramInfo, executionSetupParameters, uiInteraction, messageBoxService)
        {
            ButtonVisibleNext = ButtonVisibleCancel = true;
            // Read once, when the step is built. A copy made by CreateViewModelAndFillProps reads
            // the list again.
            Programs = InstalledPrograms.ReadAll();
            // The program of the distribution that was started is chosen when it is installed.
            SelectedProgram = Programs.FirstOrDefault(m => m.ProgramId == _setupProgramInfo.ProgramId) ?? Programs.FirstOrDefault();
        }

        public List<SetupProgramInfo> Programs { get; }

        public SetupProgramInfo SelectedProgram
        {
            get => _selectedProgram;
            set
            {
                _selectedProgram = value;
                OnPropertyChanged(nameof(SelectedProgram));
                OnPropertyChanged(nameof(NextNotAvailable));
            }
        }

        public override bool NextNotAvailable => base.NextNotAvailable || SelectedProgram == null;

        public override async Task OnClickNext()
        {
            // Replaces the info this step was built with. Later steps then work on the chosen
            // program, and a copy made afterwards preselects it.
            _setupProgramInfo = new InstallData(SelectedProgram.InstallDirectory, SelectedProgram.SetupDirectory).GetProgramInfo();
            // A new request on each Next. The version comes from the list entry, the name from the
            // info just read.
            var supportRequestParameters = new SupportRequestParameters { ProgramName = _setupProgramInfo.ProgramName, ProgramVersion = SelectedProgram.ProgramVersion };
            await Task.Run(() =>
                _mainViewActions.OnNext?.Invoke(new DiagnosticViewModel(_mainViewActions, _setupProgramInfo, _executionSetupParameters,
                    _uiInteraction, _messageBoxService, supportRequestParameters)));
        }

        protected override ISetupStepViewModel CreateViewModelAndFillProps()
        {
            // The selection is not copied; the copy selects again from the current program info.
            return new SelectProgramViewModel(_mainViewActions, _setupProgramInfo, _executionSetupParameters, _uiInteraction, _messageBoxService);
        }
    }
}

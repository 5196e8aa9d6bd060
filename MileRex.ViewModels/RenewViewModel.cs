/*
 * The constructor takes the renew file already stored in the execution parameters, or else looks
 * for one. Next stays unavailable until the path names an existing file. OnClickNext writes the
 * path back into the shared parameters before building the execution step from them.
 */
using MileRex.Model.Shared.InstallationData;
using MileRex.Model.Shared.UIInteraction;
using MileRex.ViewModels.Base;
using Ralvenor.UI.Common.Abstractions;

namespace MileRex.ViewModels
{
    /// <summary>
    /// Chooses the renew file; by default the first file of the distribution folder that fits the
    /// program's renew mask.
    /// </summary>
    public class RenewViewModel : SetupStepViewModelBase
    {
        private string _renewFile;

        public RenewViewModel(MainViewActions mainViewActions, SetupProgramInfo programInfo,
            ExecutionSetupParameters executionSetupParameters, UIInteractionClass uiInteraction, IMessageBox messageBoxService)
            : base(mainViewActions, programInfo, executionSetupParameters, uiInteraction, messageBoxService)
        {
            ButtonVisiblePrev = ButtonVisibleNext = ButtonVisibleCancel = true;
            // A file already set in the parameters is used even if it no longer exists. Otherwise
            // a missing folder or an empty mask gives null, which keeps Next unavailable.
            RenewFile = _executionSetupParameters.RenewFile ??
                        (Directory.Exists(_setupProgramInfo.SetupDirectory) && !string.IsNullOrEmpty(_setupProgramInfo.RenewMask)
                            ? Directory.GetFiles(_setupProgramInfo.SetupDirectory, _setupProgramInfo.RenewMask,
                                new EnumerationOptions { MatchCasing = MatchCasing.CaseInsensitive }).FirstOrDefault()
                            : null);
        }

        public string ProgramName => _setupProgramInfo.ProgramName;

        public string RenewFile
        {
            get => _renewFile;
            set
            {
                _renewFile = value;
                OnPropertyChanged(nameof(RenewFile));
                // NextNotAvailable reads RenewFile, so the view is told to read it again too.
                OnPropertyChanged(nameof(NextNotAvailable));
            }
        }

        /// <summary>
        /// File.Exists gives false for null, so having no file at all also blocks Next.
        /// </summary>
        public override bool NextNotAvailable => IsNavigationHided || !File.Exists(RenewFile);

        public override async Task OnClickNext()
        {
            _executionSetupParameters.RenewFile = RenewFile;
            // Without an OnNext handler the click does nothing.
            await Task.Run(() =>
                _mainViewActions.OnNext?.Invoke(new ExecViewModel(_mainViewActions, _setupProgramInfo, _executionSetupParameters, _uiInteraction, _messageBoxService))
            );
        }

        protected override ISetupStepViewModel CreateViewModelAndFillProps()
        {
            // The copy starts from the stored file, then takes the current path, so a choice not
            // yet stored by Next is kept.
            return new RenewViewModel(_mainViewActions, _setupProgramInfo, _executionSetupParameters, _uiInteraction, _messageBoxService)
                { RenewFile = RenewFile };
        }
    }
}

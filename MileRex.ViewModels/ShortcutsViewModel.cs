/*
 * The group is typed or chosen on this setup step. It starts from the group already in the
 * execution parameters, falling back to the program's default. OnClickNext writes it back before
 * the execution step is built from the same parameters.
 */
using MileRex.Model.Shared.InstallationData;
using MileRex.Model.Shared.UIInteraction;
using MileRex.ViewModels.Base;
using Ralvenor.UI.Common.Abstractions;

namespace MileRex.ViewModels
{
    /// <summary>
    /// Chooses the Start-menu group of the program's shortcut.
    /// </summary>
    public class ShortcutsViewModel : SetupStepViewModelBase
    {
        private string _selectedGroup;

        public ShortcutsViewModel(MainViewActions mainViewActions, SetupProgramInfo programInfo,
            ExecutionSetupParameters executionSetupParameters, UIInteractionClass uiInteraction, IMessageBox messageBoxService)
            : base(mainViewActions, programInfo, executionSetupParameters, uiInteraction, messageBoxService)
        {
            ButtonVisiblePrev = ButtonVisibleNext = ButtonVisibleCancel = true;
            // An empty group in the parameters counts as unset, so the program's default is used.
            SelectedGroup = !string.IsNullOrEmpty(_executionSetupParameters.TargetGroup) ? _executionSetupParameters.TargetGroup : _setupProgramInfo.TargetGroup;
        }

        public string SelectedGroup
        {
            get => _selectedGroup;
            set
            {
                _selectedGroup = value;
                OnPropertyChanged(nameof(SelectedGroup));
                // The Next check reads SelectedGroup, so its change is announced as well.
                OnPropertyChanged(nameof(NextNotAvailable));
            }
        }

        /// <summary>
        /// The group is a folder, so it needs a name that a folder can have.
        /// </summary>
        public override bool NextNotAvailable => IsNavigationHided || string.IsNullOrWhiteSpace(SelectedGroup) ||
                                                 SelectedGroup.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0;

        public override async Task OnClickNext()
        {
            // Stored first, because the execution step is given this same parameters object.
            _executionSetupParameters.TargetGroup = SelectedGroup;
            await Task.Run(() =>
                _mainViewActions.OnNext?.Invoke(new ExecViewModel(_mainViewActions, _setupProgramInfo, _executionSetupParameters, _uiInteraction, _messageBoxService))
            );
        }

        protected override ISetupStepViewModel CreateViewModelAndFillProps()
        {
            // The copy starts from the stored group, then takes the current one, so an edit not
            // yet stored by Next is kept.
            return new ShortcutsViewModel(_mainViewActions, _setupProgramInfo, _executionSetupParameters, _uiInteraction, _messageBoxService)
                { SelectedGroup = SelectedGroup };
        }
    }
}

/*
 * Lets the user copy a project data record with new values for its four Gliederung positions and
 * returns the created record to the page that opened it. Prepare takes the source record's four
 * values and a title from its input. It can also mark which positions are filled from a list of
 * allowed entries, and PickGliederungAsync offers those entries in an action sheet. SaveAsync
 * checks that at least one position is filled and none exceeds its maximum length, asks
 * IProjectsService for the copy, and closes with it. Save, pick and close do nothing while the
 * base class reports busy.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Microsoft.Extensions.Logging;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using Newtonsoft.Json;
using BrineVio.Core.Adapters;
using BrineVio.Core.Models.Azure;
using BrineVio.Core.Models.Projects;
using BrineVio.Core.Services.Projects;

namespace BrineVio.Core.ViewModels.Projects.ProjectData.Creator
{
    public class MeasurementCreatorViewModel : ViewModelBase<MeasurementCreatorViewModel.InData, ProjectDataTableModel>
    {
        /// <summary>
        /// Navigation input: the source record, which is required, the text appended to the title,
        /// and an optional list of allowed entries. A null list leaves every position
        /// non-selectable.
        /// </summary>
        public class InData
        {
            public InData(ProjectDataTableModel model, string summaryText, IEnumerable<ProjectDataGliederungFilterModel> allowedGliederungs)
            {
                this.Model = model ?? throw new ArgumentNullException(nameof(model));
                this.SummaryText = summaryText;
                this.AllowedGliederungs = allowedGliederungs;
            }

            public ProjectDataTableModel Model { get; }

            public string SummaryText { get; }

            public IEnumerable<ProjectDataGliederungFilterModel> AllowedGliederungs { get; }
        }

        private readonly IProjectsService _projectsService;

        private ProjectDataTableModel _sourceModel;
        private IEnumerable<ProjectDataGliederungFilterModel> _allowedGliederungs;

        public IDeviceInfoAdapter DeviceInfoAdapter { get; }

        public IVirtualKeyboardAdapter KeyboardAdapter { get; }

        private ICommand _closeCommand;
        public ICommand CloseCommand => _closeCommand
            ?? (_closeCommand = new MvxAsyncCommand(
                async () => await this.CloseAsync(),
                allowConcurrentExecutions: false));

        private ICommand _saveCommand;
        public ICommand SaveCommand => _saveCommand
            ?? (_saveCommand = new MvxAsyncCommand(
                async () => await this.SaveAsync(),
                allowConcurrentExecutions: false));

        private ICommand _selectGeliderungCommand;
        /// <summary>
        /// Takes the position index, 0 to 3, as its parameter. It has no CanExecute, so the busy
        /// check sits inside PickGliederungAsync.
        /// </summary>
        public ICommand SelectGeliderungCommand => _selectGeliderungCommand
            ?? (_selectGeliderungCommand = new MvxAsyncCommand<int>(
                async (arg) => await this.PickGliederungAsync(arg),
                allowConcurrentExecutions: false));

        public string Title { get; private set; }

        /// <summary>
        /// Fixed at four slots, with index 0 to 3 matching Gliederung1 to Gliederung4. Elements are
        /// replaced in place, so the array reference never changes.
        /// </summary>
        public string[] Gliederungs { get; }

        public string[] GliederungPlaceholders { get; }

        public int[] GliederungsMaxLength { get; }

        public bool[] IsGliederungSelectable { get; }

        public MeasurementCreatorViewModel(
            ILocaleAdapter localeAdapter,
            IExtendedUserDialogs dialogs,
            IMvxNavigationService navigationService,
            ILoggerFactory logProvider,
            IProjectsService projectsService,
            IDeviceInfoAdapter deviceInfoAdapter,
            IVirtualKeyboardAdapter keyboardAdapter)
            : base(localeAdapter, dialogs, navigationService, logProvider)
        {
            this.DeviceInfoAdapter = deviceInfoAdapter ?? throw new ArgumentNullException(nameof(deviceInfoAdapter));
            this.KeyboardAdapter = keyboardAdapter ?? throw new ArgumentNullException(nameof(keyboardAdapter));

            _projectsService = projectsService ?? throw new ArgumentNullException(nameof(projectsService));

            this.Gliederungs = new string[4];
            this.IsGliederungSelectable = new bool[4];

            // Taken from the service and indexed by position in SaveAsync, so it needs at least
            // four entries.
            this.GliederungsMaxLength = projectsService.GliederungsMaxLength;
            // One placeholder per maximum length, each formatted from the localized template with
            // that length as its argument.
            this.GliederungPlaceholders = this.GliederungsMaxLength
                                                    .Select(i => string.Format(this.Resources["MeasurementCreatorPagePlaceholderGliederung"], i))
                                                    .ToArray();
        }

        public override void Prepare(InData parameter)
        {
            // The title joins HPos, UPos and the summary text with single spaces.
            this.Title = string.Join(" ", parameter.Model.HPos, parameter.Model.UPos, parameter.SummaryText);

            this.Gliederungs[0] = parameter.Model.Gliederung1;
            this.Gliederungs[1] = parameter.Model.Gliederung2;
            this.Gliederungs[2] = parameter.Model.Gliederung3;
            this.Gliederungs[3] = parameter.Model.Gliederung4;

            _sourceModel = parameter.Model;
            _allowedGliederungs = parameter.AllowedGliederungs;

            // With no allowed list, the selectable flags keep their default of false. Otherwise, a
            // position is selectable when any allowed entry has that GliederungIndex, compared
            // against 0 to 3.
            if (_allowedGliederungs != null)
            {
                foreach (var i in Enumerable.Range(0, 4))
                {
                    this.IsGliederungSelectable[i] = _allowedGliederungs.Any(ag => ag.GliederungIndex == i);
                }
            }
        }

        /// <summary>
        /// Refuses to close while busy and reports false to the caller.
        /// </summary>
        protected override Task<bool> CloseAsync()
        {
            if (this.IsBusy)
            {
                return Task.FromResult(false);
            }

            return base.CloseAsync();
        }

        private async Task SaveAsync()
        {
            if (this.IsBusy)
            {
                return;
            }

            // At least one position must be non-empty. If all four are null or empty, an error is
            // shown and nothing is saved.
            if (!this.Gliederungs.Any(g => !string.IsNullOrEmpty(g)))
            {
                this.Log.LogWarning("Trying to save a new gliederung without data");

                this.ShowError(this.Resources["MeasurementCreatorPageErrorGliederungEmpty"]);

                return;
            }
            
            foreach (var i in Enumerable.Range(0, 4))
            {
                // The length is int?, so a null entry compares false and passes. Example: with a
                // maximum of 10, an 11-character entry at index 2 shows the too-long error naming
                // position 3 and the limit 10.
                var glLength = this.Gliederungs[i]?.Length;
                var maxLength = this.GliederungsMaxLength[i];

                if (glLength > maxLength)
                {
                    this.ShowError(string.Format(this.Resources["MeasurementCreatorPageErrorGliederungTooLong"], i + 1, this.GliederungsMaxLength[i]));

                    return;
                }
            }

            // The service receives the source record and all four values, including empty ones. A
            // null return is treated as failure and keeps the page open.
            var created = await _projectsService.CreateGliederungCopyAsync(_sourceModel, this.Gliederungs);
            if (created == null)
            {
                this.ShowError(this.Resources["MeasurementCreatorPageErrorCannotSaveGliederung"]);

                return;
            }

            // Closing with the created record hands it back as this page's result.
            await this.CloseAsync(created);
        }

        private async Task PickGliederungAsync(int index)
        {
            if (this.IsBusy)
            {
                return;
            }

            // Titles of the allowed entries for the tapped position; null when there is no allowed
            // list.
            var gliederungs = _allowedGliederungs
                ?.Where(g => g.GliederungIndex == index)
                .Select(g => g.Title)
                .ToArray();

            // The null check comes first, so Any is never called on a null array.
            if (_allowedGliederungs == null || !gliederungs.Any())
            {
                this.Log.LogWarning("No allowed items for gliederung {0}", index);

                return;
            }

            var result = await this.Dialogs.ActionSheetAsync(this.Resources["MeasurementCreatorPageDialogGliederungSelector"],
                                                             this.Resources["MeasurementCreatorPageDialogCancel"],
                                                             null,
                                                             null,
                                                             gliederungs);

            // A dismissed sheet (null) or a tap on the cancel label leaves the value unchanged.
            if (result == null || result == this.Resources["MeasurementCreatorPageDialogCancel"])
            {
                return;
            }

            this.Gliederungs[index] = result;
            
            // The array reference is unchanged, so the notification is raised by hand for the
            // bound view to read the slots again.
            await this.RaisePropertyChanged(() => this.Gliederungs);
        }
    }
}

/*
 * Turns a gliederung filter model into a bindable item. The constructor copies Title,
 * GliederungIndex and IsToggled straight into the fields, so no change notifications fire. After
 * that, each setter notifies through SetProperty. Model builds a new
 * ProjectDataGliederungFilterModel from the current values on every read, so edits reach a model
 * only when Model is read.
 */
using BrineVio.Core.Models.Projects;

namespace BrineVio.Core.ViewModels.Projects.ProjectData.Filter
{
    public class ProjectDataFilterItemViewModel : ViewModelBase
    {
        #region Fields

        private string _title;
        private bool _isToggled;
        private int _gliederungIndex;

        #endregion

        #region Properties

        public string Title
        {
            get => _title;
            set => SetProperty(ref _title, value);
        }

        public bool IsToggled
        {
            get => _isToggled;
            set => SetProperty(ref _isToggled, value);
        }

        public int GliederungIndex
        {
            get => _gliederungIndex;
            set => SetProperty(ref _gliederungIndex, value);
        }

        /// <summary>
        /// A new instance on each access. Changing the returned object does not change this item.
        /// </summary>
        public ProjectDataGliederungFilterModel Model => new ProjectDataGliederungFilterModel(Title, GliederungIndex, IsToggled);

        #endregion


        #region Constructors

        public ProjectDataFilterItemViewModel(ProjectDataGliederungFilterModel model) : base(null)
        {
            // A null model throws before any field is written.
            if (model == null)
                throw new System.ArgumentNullException(nameof(model));

            _title = model.Title;
            _gliederungIndex = model.GliederungIndex;
            _isToggled = model.IsToggled;
        }
        #endregion
    }
}

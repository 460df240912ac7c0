using Acr.UserDialogs;
using Microsoft.Extensions.Logging;
using MvvmCross.Commands;
using MvvmCross.ViewModels;
using BrineVio.Core.Adapters;
using BrineVio.Core.Helpers;
using BrineVio.Core.Models.Azure;
using BrineVio.Core.Models.PDF.Cells;
using BrineVio.Core.ViewModels.Projects.MeasurementData;

namespace BrineVio.Core.ViewModels.Projects.ProjectData.Items
{
    /// <summary>
    /// Both shortcuts read Model directly. The shown item types set it in their constructor and
    /// reject null, so it is present after construction.
    /// </summary>
    public static class ProjectDataItemViewModelExtensions
    {
        /// <summary>
        ///     Returns the <see cref="ProjectDataTableModel.Co"/> value.
        /// </summary>
        public static string GetCoValue(this ProjectDataListItemViewModelBase value) => value.Model.Co;

        /// <summary>
        ///     Checks whether the <see cref="ProjectDataTableModel.Co"/> value equals KM.
        /// </summary>
        public static bool IsCoKM(this ProjectDataListItemViewModelBase value) => value.Model.IsKM();
    }
}

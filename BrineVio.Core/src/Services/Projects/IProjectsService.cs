/*
 * Reads projects, their project data and the measurement data beneath it, and creates, updates and
 * deletes measurement data. Results come back as table models looked up by string keys and ids.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using BrineVio.Core.Models.Azure;

namespace BrineVio.Core.Services.Projects
{
    public interface IProjectsService
    {
        int[] GliederungsMaxLength { get; }

        Task<IList<ProjectTableModel>> GetAllProjectsAsync();

        Task<IList<ProjectDataTableModel>> GetAllProjectDataAsync(string prjKey);

        Task<ProjectDataTableModel> GetProjectDataAsync(string id);

        Task<IList<ProjectMeasurementDataTableModel>> GetAllMeasurementDataAsync(string projectDataId);

        /// <summary>
        /// A new measurement is created under the given parent model, carrying text, menge, formula
        /// and a saved date.
        /// </summary>
        Task<ProjectMeasurementDataTableModel> CreateMeasurementDataAsync(ProjectDataTableModel parent, string text, decimal menge, string formula, DateTime savedDate);

        Task<bool> DeleteMeasurementDataAsync(string id);

        Task<bool> UpdateMeasurementDataAsync(ProjectMeasurementDataTableModel model);

        Task<ProjectDataTableModel> CreateGliederungCopyAsync(ProjectDataTableModel model, string[] gliederungs);
    }
}

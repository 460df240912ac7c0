/*
 * Reads and writes project records, project data rows and measurement rows through tables from the
 * Azure easy-tables service, and wraps each public operation in its InvokeOperationAsync.
 * Creating, updating or deleting a measurement always ends with RecalculateProjectDataValuesAsync.
 * That method re-sums every measurement of the parent project data row into the row's Ist and Diff
 * fields and writes the row back. A measurement points at its parent through ProjectDataGuid,
 * which holds the parent's Id. Public operations catch their own exceptions, log them and return
 * null or false, while CreateGliederungCopyAsync also throws for bad arguments before any work
 * starts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Microsoft.WindowsAzure.MobileServices.Sync;
using BrineVio.Core.Adapters;
using BrineVio.Core.Models.Azure;
using BrineVio.Core.Services.Azure;

namespace BrineVio.Core.Services.Projects
{
    public sealed class ProjectsService : IProjectsService
    {
        private readonly ILogger<ProjectsService> _log;
        private readonly ISettingsAdapter _settingsAdapter;
        private readonly IAzureEasyTablesService _azureService;

        public ProjectsService(ILogger<ProjectsService> log, IAzureEasyTablesService azureService, ISettingsAdapter settingsAdapter)
        {
            _log = log;
            _azureService = azureService;
            _settingsAdapter = settingsAdapter;
            // Maximum lengths of the four Gliederung values, by position: the first and fourth may
            // hold 16 characters, the second and third 6. CreateGliederungCopyAsync reads this
            // array index by index for positions 0 to 3, so it needs four entries.
            GliederungsMaxLength = new int[] { 16, 6, 6, 16 };
        }

        public int[] GliederungsMaxLength { get; }

        public Task<IList<ProjectTableModel>> GetAllProjectsAsync()
        {
            return _azureService.InvokeOperationAsync(async () =>
            {
                IList<ProjectTableModel> rvalue = null;

                try
                {
                    var projectsTable = await _azureService.GetTableAsync<ProjectTableModel>();
                    // Keeps only rows whose StExec is true and StEnd is false.
                    rvalue = await projectsTable
                        .Where(p => p.StExec && !p.StEnd)
                        .ToListAsync();
                }
                catch (Exception ex)
                {
                    _log.LogError(ex, "Cannot get all projects");
                }

                // Stays null when the query throws, so null signals an error while an empty list
                // means no matching projects.
                return rvalue;
            });
        }

        public Task<IList<ProjectDataTableModel>> GetAllProjectDataAsync(string prjKey)
        {
            return _azureService.InvokeOperationAsync(async () =>
            {
                IList<ProjectDataTableModel> rvalue = null;
                try
                {
                    var projectDataTable = await _azureService.GetTableAsync<ProjectDataTableModel>();
                    // Matches on FkPrjKey, so every data row carrying that project key is
                    // returned.
                    rvalue = await projectDataTable
                        .Where(pd => pd.FkPrjKey == prjKey)
                        .ToListAsync();
                }
                catch (Exception ex)
                {
                    _log.LogError(ex, "Cannot get all project data");
                }

                return rvalue;
            });
        }

        public Task<ProjectDataTableModel> GetProjectDataAsync(string id)
        {
            return _azureService.InvokeOperationAsync(async () =>
            {
                ProjectDataTableModel rvalue = null;
                try
                {
                    var projectDataTable = await _azureService.GetTableAsync<ProjectDataTableModel>();
                    // Take(1) limits the query to one row, and FirstOrDefault then yields null
                    // when no row has this Id.
                    var entries = await projectDataTable
                        .Where(pd => pd.Id == id)
                        .Take(1)
                        .ToEnumerableAsync();

                    rvalue = entries.FirstOrDefault();
                }
                catch (Exception ex)
                {
                    _log.LogError(ex, "Cannot get a prject with id = " + id);
                }

                return rvalue;
            });
        }

        public Task<IList<ProjectMeasurementDataTableModel>> GetAllMeasurementDataAsync(string projectDataId)
        {
            return _azureService.InvokeOperationAsync(async () =>
            {
                IList<ProjectMeasurementDataTableModel> rvalue = null;
                try
                {
                    var measurementData = await _azureService.GetTableAsync<ProjectMeasurementDataTableModel>();
                    // A measurement belongs to a project data row through ProjectDataGuid, which
                    // CreateMeasurementDataAsync fills with the parent's Id.
                    rvalue = await measurementData
                        .Where(md => md.ProjectDataGuid == projectDataId)
                        .ToListAsync();
                }
                catch (Exception ex)
                {
                    _log.LogError(ex, "Cannot get all measurement data");
                }

                return rvalue;
            });
        }

        public Task<ProjectMeasurementDataTableModel> CreateMeasurementDataAsync(ProjectDataTableModel parent, string text, decimal menge, string formula, DateTime savedDate)
        {
            return _azureService.InvokeOperationAsync(async () =>
            {
                ProjectMeasurementDataTableModel rvalue = null;
                try
                {
                    // User and customer fields come from the settings adapter. The project key,
                    // number and all four Gliederung values come from the parent row, so the
                    // measurement carries the same grouping as its parent.
                    rvalue = new ProjectMeasurementDataTableModel
                    {
                        PrjMySeldenorUser = _settingsAdapter.UserId,
                        PrjKdnr = _settingsAdapter.SeldenorAdrNr,
                        PrjDomain = _settingsAdapter.SeldenorDomain,
                        FkPrjKey = parent.FkPrjKey,
                        FkNr = parent.Nr,
                        Text = text,
                        Formel = formula,
                        Gliederung1 = parent.Gliederung1,
                        Gliederung2 = parent.Gliederung2,
                        Gliederung3 = parent.Gliederung3,
                        Gliederung4 = parent.Gliederung4,
                        Menge = menge,
                        SavedDate = savedDate,
                        ProjectDataGuid = parent.Id
                    };

                    var measurementData = await _azureService.GetTableAsync<ProjectMeasurementDataTableModel>();
                    await measurementData.InsertAsync(rvalue);

                    // Re-sums the parent's Ist and Diff after the insert. Its bool result is
                    // ignored here, so a parent that cannot be found still lets the new
                    // measurement be returned.
                    await RecalculateProjectDataValuesAsync(rvalue.ProjectDataGuid);
                }
                catch (Exception ex)
                {
                    _log.LogError(ex, "Cannot create a new measurement data");
                    // Any exception, including one thrown by the recalculation after the insert
                    // has run, makes the method return null.
                    rvalue = null;
                }

                return rvalue;
            });
        }

        public Task<bool> DeleteMeasurementDataAsync(string id)
        {
            return _azureService.InvokeOperationAsync(async () =>
            {
                bool rvalue = false;
                try
                {
                    var measurementData = await _azureService.GetTableAsync<ProjectMeasurementDataTableModel>();
                    // The entry is loaded first because DeleteAsync takes the item itself, and its
                    // ProjectDataGuid is needed afterwards to recalculate the parent.
                    var resultEntries = await measurementData.Where(md => md.Id == id).Take(1).ToListAsync();
                    var entry = resultEntries.FirstOrDefault();
                    if (entry == null)
                    {
                        _log.LogError("Cannot delete  a measurement data entry with id = " + id + ", there is not entry with such id");
                        // An unknown id returns false without changing any table.
                        return false;
                    }

                    await measurementData.DeleteAsync(entry);

                    // The result comes from the recalculation: it is false when the parent row
                    // cannot be found, even though the delete already ran.
                    rvalue = await RecalculateProjectDataValuesAsync(entry.ProjectDataGuid);
                }
                catch (Exception ex)
                {
                    _log.LogError(ex, "Cannot delete a measurement data entry");
                }

                return rvalue;
            });
        }

        public Task<bool> UpdateMeasurementDataAsync(ProjectMeasurementDataTableModel model)
        {
            return _azureService.InvokeOperationAsync(async () =>
            {
                bool rvalue = false;
                try
                {
                    var measurementData = await _azureService.GetTableAsync<ProjectMeasurementDataTableModel>();
                    // The model is written as given, and its ProjectDataGuid decides which parent
                    // row is recalculated.
                    await measurementData.UpdateAsync(model);

                    rvalue = await RecalculateProjectDataValuesAsync(model.ProjectDataGuid);
                }
                catch (Exception ex)
                {
                    _log.LogError(ex, "Cannot update a measurement data entry");
                    rvalue = false;
                }
                return rvalue;
            });
        }

        /// <summary>
        /// Has no try/catch, so its exceptions reach the catch block of the public method that
        /// called it. Returns false only when no project data row has the given Id; otherwise it
        /// updates that row and returns true.
        /// </summary>
        private async Task<bool> RecalculateProjectDataValuesAsync(string projectDataId)
        {
            var projectData = await _azureService.GetTableAsync<ProjectDataTableModel>();
            var entries = await projectData.Where(pd => pd.Id == projectDataId).Take(1).ToListAsync();
            var projectDataEntry = entries.FirstOrDefault();
            if (projectDataEntry == null)
            {
                return false;
            }

            var measurementData = await _azureService.GetTableAsync<ProjectMeasurementDataTableModel>();
            var allMeasurementEntries = await measurementData.Where(md => md.ProjectDataGuid == projectDataId).ToEnumerableAsync();
            // A sum over no entries is 0, so deleting the last measurement sets Ist to 0.
            var measurementSum = allMeasurementEntries.Sum(md => md.Menge);

            projectDataEntry.Ist = measurementSum;
            if (projectDataEntry.Soll != null)
            {
                // Example: Soll 10 with measurements 3 and 4.5 gives Ist 7.5 and Diff 2.5. When
                // Soll is null, Diff keeps whatever value it already had.
                projectDataEntry.Diff = projectDataEntry.Soll - projectDataEntry.Ist;
            }

            await projectData.UpdateAsync(projectDataEntry);
            return true;
        }

        public Task<ProjectDataTableModel> CreateGliederungCopyAsync(ProjectDataTableModel model, string[] gliederungs)
        {
            // These checks run synchronously before the Task is created, so bad arguments throw
            // from the call itself rather than from awaiting the result.
            if (model == null)
            {
                throw new ArgumentNullException(nameof(model));
            }

            if (gliederungs == null)
            {
                throw new ArgumentNullException(nameof(gliederungs));
            }

            if (gliederungs.Length != 4)
            {
                throw new ArgumentException("Must be 4 items length", nameof(gliederungs));
            }

            foreach (var i in Enumerable.Range(0, 4))
            {
                // A null entry passes, because the null-conditional yields a null length and the
                // comparison is false. Example: a 7-character value at index 1 exceeds the limit
                // of 6 and throws.
                if (gliederungs[i]?.Length > GliederungsMaxLength[i])
                {
                    throw new ArgumentException($"Gliederung {i} cannot be longer than {GliederungsMaxLength[i]}.");
                }
            }

            return _azureService.InvokeOperationAsync<ProjectDataTableModel>(async () =>
            {
                try
                {
                    // The copy keeps the identifying and descriptive fields of model, takes the
                    // four new Gliederung values, and starts with Soll, Ist and Diff at 0. No Id
                    // is copied, so the insert adds a separate row.
                    ProjectDataTableModel newItem = new ProjectDataTableModel
                    {
                        PrjMySeldenorUser = model.PrjMySeldenorUser,
                        PrjKdnr = model.PrjKdnr,
                        PrjDomain = model.PrjDomain,
                        FkPrjKey = model.FkPrjKey,
                        HPos = model.HPos,
                        UPos = model.UPos,
                        Text = model.Text,
                        EinH = model.EinH,
                        Soll = 0,
                        Ist = 0,
                        Diff = 0,
                        Co = model.Co,
                        Nr = model.Nr,
                        ObjKey = model.ObjKey,
                        Gliederung1 = gliederungs[0],
                        Gliederung2 = gliederungs[1],
                        Gliederung3 = gliederungs[2],
                        Gliederung4 = gliederungs[3]
                    };

                    var projectData = await _azureService.GetTableAsync<ProjectDataTableModel>();
                    await projectData.InsertAsync(newItem);

                    return newItem;
                }
                catch (Exception ex)
                {
                    _log.LogError(ex, "Cannot create a copy of gliederung item");
                }

                // Reached only when building or inserting the copy threw.
                return null;
            });
        }
    }
}

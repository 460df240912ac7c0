using Microsoft.Extensions.Logging;
using BrineVio.Core.ViewModels.Projects.ProjectData.Items;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace BrineVio.Core.ViewModels.Projects.ProjectData.Services
{
    /// <summary>
    /// The <see cref="IProjectDataViewModelSearchService"/> interface implementation
    /// </summary>
    public class ProjectDataViewModelSearchService : IProjectDataViewModelSearchService
    {
        #region Instance

        private readonly ILogger<ProjectDataViewModelSearchService> _logger;
        /// <summary>
        /// The default .ctor
        /// </summary>
        public ProjectDataViewModelSearchService(ILogger<ProjectDataViewModelSearchService> logger)
        {
            _logger = logger;
        }
        #endregion

        #region IProjectDataViewModelSearchService implementation
        /// <summary>
        /// Get the minimal text length to take in search action
        /// </summary>
        public int MinimalTextSearchLength => 4;

        /// <summary>
        /// Perform the text search action
        /// </summary>
        /// <param name="list">original list that is searching in</param>
        /// <param name="filter">text to search</param>
        /// <returns>list of relevant indices</returns>
        public async Task<IList<int>> PerformTextSearchAsync(IList<ProjectDataListItemViewModelBase> list, string filter)
        {
            // All three early exits return null rather than an empty list, so callers must tell
            // "no search" apart from "no match".
            if (string.IsNullOrEmpty(filter))
            {
                _logger.LogDebug("\"filter\" parameter has no text, no filtering");
                return null;
            }
            else if (list == null)
            {
                _logger.LogDebug("\"list\" parameter is null, no filtering");
                return null;
            }
            else if (filter.Length < MinimalTextSearchLength)
            {
                // Filters of 1 to 3 characters are not searched. For example, "abc" gives null,
                // while "abcd" is searched.
                _logger.LogDebug("\"filter\" length is null, no filtering");
                return null;
            }

            // The list is read on a pool thread, so it must not change until the task completes.
            return await Task.Run(() =>
            {
                // Indices are positions in the given list and come out in ascending order.
                List<int> indices = new List<int>();
                for (int index = 0; index < list.Count; index++)
                {
                    ProjectDataListItemViewModelBase item = list[index];
                    if (item.SatisfiesTextFilter(filter))
                    {
                        indices.Add(index);
                    }
                }
                return indices;
            });
        }
        #endregion
    }
}

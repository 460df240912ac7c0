/*
 * Builds the row view models for a project's data list and refreshes single rows after they are
 * edited. LoadProjectDataAsync fetches and sorts every row, then walks the list from an index. At
 * each step a dispatcher picks one of four builders, and that builder returns its view models plus
 * how many source rows it used up, which moves the walk forward. Grouped rows become a summary
 * with children or a single multi item; other rows each become one item, and each item gets an
 * image flag from the pictures service. UpdateViewModelAsync reloads the selected row's model and,
 * for a grouped child, recomputes the parent summary's totals and image flag from the shown list.
 */
using Microsoft.Extensions.Logging;
using BrineVio.Core.Adapters;
using BrineVio.Core.Models.Azure;
using BrineVio.Core.Services.Pictures;
using BrineVio.Core.Services.Projects;
using BrineVio.Core.ViewModels.Projects.ProjectData.Items;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace BrineVio.Core.ViewModels.Projects.ProjectData.Services
{
	public class ProjectDataViewModelService : IProjectDataViewModelService
	{
		private readonly IProjectsService _projectsService;
		private readonly IPicturesService _picturesService;
		private readonly IProjectDataViewModelFilterService _filterService;
		private readonly ILocaleAdapter _localeAdapter;
		private readonly ILogger<ProjectDataViewModelService> _logger;

		public ProjectDataViewModelService(
			IProjectsService projectsService,
			IPicturesService picturesService,
			IProjectDataViewModelFilterService filterService,
			ILocaleAdapter localeAdapter,
			ILogger<ProjectDataViewModelService> logger)
		{
			_projectsService = projectsService;
			_picturesService = picturesService;
			_filterService = filterService;
			_localeAdapter = localeAdapter;
			_logger = logger;
		}

		/// <summary>
		/// Runs the whole build on the thread pool and returns an empty list when the service
		/// yields null; the sort matters because each builder only groups rows that sit next to
		/// each other.
		/// </summary>
		public Task<IList<ProjectDataListItemViewModelBase>> LoadProjectDataAsync(
			string prjKey,
			IProjectDataCommands parentCommands,
			bool combineCells)
		{
			return Task.Run(async () =>
			{
				var items = await _projectsService.GetAllProjectDataAsync(prjKey);
				if (items == null)
				{
					_logger.LogWarning("GetAllProjectDataAsync returned null!");
					return new List<ProjectDataListItemViewModelBase>(0);
				}

				// order by Nr, Obj_Key, Gliederung1, Gliederung2, Gliederung3, Gliederung4
				items = items
					.OrderBy(pd => pd.Nr)
					.ThenBy(pd => pd.ObjKey)
					.ThenBy(pd => pd.Gliederung1)
					.ThenBy(pd => pd.Gliederung2)
					.ThenBy(pd => pd.Gliederung3)
					.ThenBy(pd => pd.Gliederung4)
					.ToList();

				IList<ProjectDataListItemViewModelBase> rvalue = new List<ProjectDataListItemViewModelBase>();

				// These hold the previous item's Hpos and Upos so DoNotShowPosValues can compare
				// against them; they start null, so the first item is compared against nothing.
				string? lastHpos = null;
				string? lastUpos = null;

				int currentIndex = 0;
				while (currentIndex < items.Count)
				{
					// Every builder reports at least one consumed row, so currentIndex always
					// moves forward and the loop ends.
					var vms = await GetProjectDataViewModels(items, currentIndex, parentCommands, combineCells);
					currentIndex += vms.nextSteps;

					foreach (var vm in vms.list)
					{
						// The values are read before DoNotShowPosValues runs, so the next item is
						// compared with this item's values as they were before that call.
						string nextLastHpos = vm.Hpos;
						string nextLastUpos = vm.Upos;
						vm.DoNotShowPosValues(lastHpos, lastUpos);
						rvalue.Add(vm);

						lastHpos = nextLastHpos;
						lastUpos = nextLastUpos;
					}
				}

				return rvalue;
			});
		}

		/// <summary>
		/// Gliederung is tested first, so such rows are grouped even when combineCells is false;
		/// KTM and HUD grouping only applies when combineCells is true.
		/// </summary>
		private Task<(IList<ProjectDataListItemViewModelBase> list, int nextSteps)> GetProjectDataViewModels(
			IList<ProjectDataTableModel> projectData,
			int from,
			IProjectDataCommands parentCommands,
			bool combineCells)
		{
			var pd = projectData[from];

			if (pd.HasGliederungValue())
				return GetGliederungViewModels(projectData, from, parentCommands);

			if (combineCells && pd.IsKTM())
				return GetKTMViewModels(projectData, from, parentCommands);

			if (combineCells && pd.IsHUD())
				return GetHUDViewModels(projectData, from, parentCommands);

			return GetDefaultViewModels(projectData, from, parentCommands);
		}

		/// <summary>
		/// Extends the group while the first row's ShouldBeCombinedWith accepts the next row,
		/// summing Soll, Ist and Diff with null counted as 0; for example Soll values 10, null and
		/// 5 give a summary Soll of 15.
		/// </summary>
		private async Task<(IList<ProjectDataListItemViewModelBase> list, int nextSteps)> GetGliederungViewModels(
			IList<ProjectDataTableModel> projectData,
			int from,
			IProjectDataCommands parentCommands)
		{
			IList<ProjectDataListItemViewModelBase> rvalue = new List<ProjectDataListItemViewModelBase>();

			int to = from + 1;
			var first = projectData[from];
			decimal soll = first.Soll ?? 0;
			decimal ist = first.Ist ?? 0;
			decimal diff = first.Diff ?? 0;
			while (to != projectData.Count)
			{
				var item = projectData[to];
				if (!first.ShouldBeCombinedWith(item))
					break;

				soll += item.Soll ?? 0;
				ist += item.Ist ?? 0;
				diff += item.Diff ?? 0;

				to++;
			}

			bool doesSummaryHaveImages = false;
			var summaryVm = new ProjectDataSummaryListItemViewModel(_localeAdapter, parentCommands, from, first, soll, ist, diff);
			rvalue.Add(summaryVm);
			// The children include the first row itself, and each child gets from as its section
			// number, which UpdateViewModelAsync later uses to find siblings.
			for (int currentIndex = from; currentIndex < to; currentIndex++)
			{
				var nextPd = projectData[currentIndex];
				bool showCameraIndicator = await _picturesService.HasImages(nextPd.Nr, nextPd.Id).ConfigureAwait(false);
				doesSummaryHaveImages |= showCameraIndicator;

				// Append all other sub items to the in total (already) returned list
				rvalue.Add(new ProjectDataGliederungListItemViewModel(_localeAdapter, parentCommands, from, nextPd, showCameraIndicator));
			}
			// The summary shows images if any child has some; only otherwise is the summary's own
			// Nr checked, because the || skips the second lookup.
			summaryVm.HasImages = doesSummaryHaveImages || await _picturesService.HasImages(summaryVm.Nr).ConfigureAwait(false);

			return (rvalue, to - from);
		}

		/// <summary>
		/// Takes the rows that share the first row's Co; for a T row every separator is dropped and
		/// the rest go into first, otherwise rows before the first separator go into first and rows
		/// after it go into second.
		/// </summary>
		private async Task<(IList<ProjectDataListItemViewModelBase> list, int nextSteps)> GetKTMViewModels(
			IList<ProjectDataTableModel> projectData,
			int from,
			IProjectDataCommands parentCommands)
		{
			IList<ProjectDataListItemViewModelBase> rvalue = new List<ProjectDataListItemViewModelBase>();

			// Find end of cell
			List<ProjectDataTableModel> first = new List<ProjectDataTableModel> { projectData[from] };
			List<ProjectDataTableModel> second = new List<ProjectDataTableModel>();
			bool addToSecond = false;
			bool isT = projectData[from].IsT();
			int to = from + 1;
			// Example for a non-T start: A, B, separator, C, all with the same Co, gives first [A,
			// B], second [C] and 4 consumed rows; separators are counted in to - from although
			// they are not shown.
			for (; to != projectData.Count; to++)
			{
				var pd = projectData[to];
				if (first[0].Co != pd.Co)
					break;	// Position is complete

				if(isT)
				{
					if (!pd.IsSeparator())
						first.Add(pd);
				}
				else
				{
					if (pd.IsSeparator())
						addToSecond = true;
					else if (addToSecond)
						second.Add(pd);
					else
						first.Add(pd);
				}
			}

			// Only the leading row's Nr and Id decide the image flag for the whole cell.
			bool doesSinglePositionHaveImages = await _picturesService.HasImages(first[0].Nr, first[0].Id).ConfigureAwait(false);

			// Create data item
			if (first.Count > 1 || second.Count > 0)
				rvalue.Add(new ProjectDataMultiListItemViewModel(_localeAdapter, parentCommands, from, first, second, _filterService.ShowPreliminaryRemarksDefault, doesSinglePositionHaveImages));
			else
				rvalue.Add(new ProjectDataSimpleListItemViewModel(_localeAdapter, parentCommands, from, first[0], doesSinglePositionHaveImages));

			return (rvalue, to - from);
		}

		/// <summary>
		/// Groups the following rows that share Co and UPos, but stops as soon as either the first
		/// row or the next row has measurement data, so a first row with measurement data always
		/// stands alone.
		/// </summary>
		private async Task<(IList<ProjectDataListItemViewModelBase> list, int nextSteps)> GetHUDViewModels(
			IList<ProjectDataTableModel> projectData,
			int from,
			IProjectDataCommands parentCommands)
		{
			IList<ProjectDataListItemViewModelBase> rvalue = new List<ProjectDataListItemViewModelBase>();

			// Find end of cell
			List<ProjectDataTableModel> first = new List<ProjectDataTableModel> { projectData[from] };

			for (int to = from + 1; to != projectData.Count; to++)
			{
				var hud = projectData[to];
				if (first[0].Co != hud.Co || first[0].UPos != hud.UPos)
					break;	// Position is complete

				if (first[0].HasMeasurementDataValue() || hud.HasMeasurementDataValue())
					break;

				first.Add(hud);
			}

			bool hasImage = await _picturesService.HasImages(first[0].Nr, first[0].Id).ConfigureAwait(false);

			// Create data item
			if (first.Count > 1)
				rvalue.Add(new ProjectDataMultiListItemViewModel(_localeAdapter, parentCommands, from, first, null, _filterService.ShowPreliminaryRemarksDefault, hasImage));
			else
				rvalue.Add(new ProjectDataSimpleListItemViewModel(_localeAdapter, parentCommands, from, first[0], hasImage));

			// Each loop step either adds a row or breaks, so first.Count equals the number of rows
			// used up.
			return (rvalue, first.Count);
		}

		private async Task<(IList<ProjectDataListItemViewModelBase> list, int nextSteps)> GetDefaultViewModels(
			IList<ProjectDataTableModel> projectData,
			int from,
			IProjectDataCommands parentCommands)
		{
			IList<ProjectDataListItemViewModelBase> rvalue = new List<ProjectDataListItemViewModelBase>();

			var pd = projectData[from];
			var hasImages = await _picturesService.HasImages(pd.Nr, pd.Id).ConfigureAwait(false);
			rvalue.Add(new ProjectDataListItemViewModel(_localeAdapter, parentCommands, from, pd, hasImages));

			return (rvalue, 1);
		}

		/// <summary>
		/// Only Gliederung rows are accepted; sectionNumber should match the section of the group
		/// the row is shown in so later sibling sums find it.
		/// </summary>
		public async Task<ProjectDataListItemViewModelBase> CreateViewModelAsync(
			ProjectDataTableModel model,
			IProjectDataCommands parentCommands,
			int sectionNumber)
		{
			if (model == null)
				throw new ArgumentNullException(nameof(model));
			if (parentCommands == null)
				throw new ArgumentNullException(nameof(parentCommands));
			if (!model.HasGliederungValue())
				throw new ArgumentException("Only gliederung items supported at the moment", nameof(model));

			bool hasImages = await Task.Run(() => _picturesService.HasImages(model.Nr, model.Id)).ConfigureAwait(false);

			return new ProjectDataGliederungListItemViewModel(_localeAdapter, parentCommands, sectionNumber, model, hasImages);
		}

		/// <summary>
		/// A null selection, or a data or simple item that is not editable, leaves everything
		/// unchanged; if the reload by Id returns null, the item keeps its old model.
		/// </summary>
		public async Task UpdateViewModelAsync(
			ProjectDataListItemViewModelBase? selectedItem,
			IList<ProjectDataListItemViewModelBase> list)
		{
			switch (selectedItem)
			{
				case ProjectDataSummaryListItemViewModel summaryItem:
					summaryItem.HasImages = await _picturesService.HasImages(summaryItem.Nr).ConfigureAwait(false);
					break;
				case ProjectDataListItemViewModel selectedDataItem when selectedDataItem.IsEditable:
					{
						var pd = await _projectsService.GetProjectDataAsync(selectedDataItem.Model.Id).ConfigureAwait(false);
						if (pd == null)
							return;

						selectedDataItem.SetModel(pd);
						selectedDataItem.HasImages = await GetHasImages(pd.Nr, pd.Id).ConfigureAwait(false);
					}
					break;
				case ProjectDataGliederungListItemViewModel selectedGliederungItem:
					{
						var pd = await _projectsService.GetProjectDataAsync(selectedGliederungItem.Model.Id).ConfigureAwait(false);
						if (pd == null)
							return;

						selectedGliederungItem.SetModel(pd);
						selectedGliederungItem.HasImages = await GetHasImages(pd.Nr, pd.Id).ConfigureAwait(false);
						var summaryItem = FindParentSummaryItemViewModel(selectedGliederungItem, list);
						if (summaryItem == null)
							return;

						// Siblings are the Gliederung items that share the section number set at
						// load time, including the just-updated one; for example siblings with
						// Soll 4 and 6 give the summary a Soll of 10.
						var items = list.OfType<ProjectDataGliederungListItemViewModel>().Where(pdvm => pdvm.SectionNumber == selectedGliederungItem.SectionNumber).ToList();
						summaryItem.Soll = items.Sum(g => g.Soll);
						summaryItem.Ist = items.Sum(g => g.Ist);
						summaryItem.Diff = items.Sum(g => g.Diff);
						// The image flag is set in order of cost: the selected item's own flag,
						// then images stored under the summary's Nr, then any Gliederung item in
						// the list that combines with the summary's model and has images.
						if (selectedGliederungItem.HasImages)
						{
							summaryItem.HasImages = true;
						}
						else if (await HasProjectDataImages(summaryItem.Nr))
						{
							summaryItem.HasImages = true;
						}
						else
						{
							summaryItem.HasImages =
								list
								.OfType<ProjectDataGliederungListItemViewModel>()
								.Any(item => item.HasImages && summaryItem.Model.ShouldBeCombinedWith(item.Model));
						}
						break;
					}
				case ProjectDataSimpleListItemViewModel selectedDataSimpleItem when selectedDataSimpleItem.IsEditable:
					{
						var pd = await _projectsService.GetProjectDataAsync(selectedDataSimpleItem.Model.Id).ConfigureAwait(false);
						if (pd == null)
							return;

						selectedDataSimpleItem.SetModel(pd);
						selectedDataSimpleItem.HasImages = await GetHasImages(pd.Nr, pd.Id).ConfigureAwait(false);
					}
					break;
			}
		}

		/// <summary>
		/// Returns the first summary whose model combines with the item's model, or null when none
		/// does.
		/// </summary>
		private ProjectDataSummaryListItemViewModel? FindParentSummaryItemViewModel(ProjectDataGliederungListItemViewModel item, IList<ProjectDataListItemViewModelBase> list)
		{
			foreach (var summary in list.OfType<ProjectDataSummaryListItemViewModel>().ToList())
			{
				if (summary.Model.ShouldBeCombinedWith(item.Model))
				{
					return summary;
				}
			}

			return null;
		}

		/// <summary>
		/// Runs the picture lookup on the thread pool, and the caller awaits its result.
		/// </summary>
		private Task<bool> GetHasImages(string? projectDataNr, string? projectDataId)
		{
			return Task.Run(() => _picturesService.HasImages(projectDataNr, projectDataId));
		}

		private Task<bool> HasProjectDataImages(string projectDataNr)
		{
			return Task.Run(() => _picturesService.HasImages(projectDataNr));
		}
	}
}

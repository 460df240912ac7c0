/*
 * Loads positions through ProjectDataViewModelService from a ProjectsFixture store, checks the
 * list items it builds, and tests the search and filter services on that list. PhoneList seeds one
 * project's rows, plus one row of another project that must not appear, and loads them without
 * combined cells. Texts turns items into short strings for comparison. Search returns indices into
 * the list. Filtering returns a subset driven by a ProjectDataFilterModel of Gliederung values and
 * two flags; when false, the first hides preliminary remarks and the second hides advance
 * measurements.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BrineVio.Core.Models.Azure;
using BrineVio.Core.Models.Projects;
using BrineVio.Core.ViewModels.Projects.ProjectData.Items;
using BrineVio.Core.ViewModels.Projects.ProjectData.Services;
using BrineVio.Tests.Support;
using Xunit;

namespace BrineVio.Tests.Projects
{
    /// <summary>
    /// The project data list as ProjectDataViewModelService builds it from the local store, and its filter and search.
    /// </summary>
    public class ProjectDataFilterSearchTests
    {
        /// <summary>
        /// Diff is Soll minus Ist and stays null when either one is missing. key defaults to P1,
        /// the project every test loads.
        /// </summary>
        static ProjectDataTableModel Row(string nr, string hpos, string upos, string text, string einh = null,
            decimal? soll = null, decimal? ist = null, string co = null, string g1 = null, string g2 = null, string key = "P1") =>
            new ProjectDataTableModel
            {
                FkPrjKey = key, Nr = nr, HPos = hpos, UPos = upos, Text = text, EinH = einh, Soll = soll, Ist = ist,
                Diff = soll - ist, Co = co, Gliederung1 = g1, Gliederung2 = g2,
            };

        // 0 remark, 1-2 remark section, 3 title, 4 row, 5-7 section, 8 advance row, 9 title, 10-11 section
        static async Task<IList<ProjectDataListItemViewModelBase>> PhoneList(ProjectsFixture app)
        {
            // The 010 and 020 rows are inserted late, yet the loaded list begins with them, so
            // items follow position numbers rather than insertion order. The three Wand rows under
            // number 110 become a Wand item, a summary and one section per Gliederung pair.
            foreach (var row in new[]
            {
                Row("100", "100", null, "Mauerwerk", co: "M"),
                Row("110", "100", "10", "Wand", "m2", 10, 4),
                Row("110", "100", "10", "Wand", "m2", 6, 2, g1: "EG", g2: "Raum 1"),
                Row("110", "100", "10", "Wand", "m2", 4, 1, g1: "OG", g2: "Raum 2"),
                Row("120", "100", "20", "Decke", "m2", 0, 0),
                Row("200", "200", null, "Dach", co: "M"),
                Row("210", "200", "10", "Ziegel", "m2", 5, 0, g1: "DG"),
                Row("010", "000", null, "Vorbemerkung"),
                Row("020", "010", "01", "Baustelle", "psch", 1, 0, g1: "EG"),
                Row("900", "900", null, "Fremd", key: "P2"),
            })
            {
                await app.Insert(row);
            }
            return await app.Get<IProjectDataViewModelService>().LoadProjectDataAsync("P1", null, combineCells: false);
        }

        /// <summary>
        /// Summary items get a "sum " prefix, and the line break between Gliederung levels becomes
        /// "/", so EG and Raum 1 read "EG/Raum 1".
        /// </summary>
        static string[] Texts(IEnumerable<ProjectDataListItemViewModelBase> list) =>
            list.Select(i => i is ProjectDataSummaryListItemViewModel ? "sum " + i.MainText : i.MainText.Replace("\n", "/")).ToArray();

        [Fact]
        public async Task SearchNeedsFourCharactersAndGivesTheIndicesOfHits()
        {
            using var app = new ProjectsFixture();
            var list = await PhoneList(app);
            var search = app.Get<IProjectDataViewModelSearchService>();

            // Queries shorter than four characters, an empty query and a null list all give null,
            // while a long enough query with no hit gives an empty list. Matching ignores case:
            // "WAND" hits items 4 and 5, Wand and its summary, and "raum" hits the sections at 6
            // and 7.
            Assert.Null(await search.PerformTextSearchAsync(list, ""));
            Assert.Null(await search.PerformTextSearchAsync(list, "Wan"));
            Assert.Null(await search.PerformTextSearchAsync(null, "Wand"));
            Assert.Equal(new[] { 4, 5 }, await search.PerformTextSearchAsync(list, "WAND"));
            Assert.Equal(new[] { 6, 7 }, await search.PerformTextSearchAsync(list, "raum"));
            Assert.Empty(await search.PerformTextSearchAsync(list, "Keller"));
        }

        [Fact]
        public async Task FilterOffersEachLevelsValuesAndALevelKeepsOnlyMatchingSectionsAndTitles()
        {
            using var app = new ProjectsFixture();
            var list = await PhoneList(app);
            var filter = app.Get<IProjectDataViewModelFilterService>();

            var fresh = await filter.CreateDataFilterAsync(list);
            // Each level offers its values once and sorted. EG is on two rows at level 0 but
            // appears once, and level 1 holds the Raum values.
            Assert.Equal(new[] { "0 DG", "0 EG", "0 OG", "1 Raum 1", "1 Raum 2" },
                fresh.GliederungFilter.Select(g => $"{g.GliederungIndex} {g.Title}"));
            Assert.DoesNotContain(fresh.GliederungFilter, g => g.IsToggled);
            Assert.True(fresh.IsPreliminarySelected && fresh.IncludeAdvanceMeasurements);
            // An untouched filter with both flags on returns the list unchanged.
            Assert.Equal(list, await filter.PerformFilterAsync(list, fresh));

            var eg = new ProjectDataFilterModel(fresh.GliederungFilter
                .Select(g => new ProjectDataGliederungFilterModel(g.Title, g.GliederungIndex, g.Title == "EG")).ToList(), true, true);
            // With only EG toggled, sections with other values are dropped, and so are titles and
            // rows without a matching section. Mauerwerk stays for the EG section under Wand, Dach
            // goes with its DG section, and the plain Wand row, Decke and Vorbemerkung are
            // dropped.
            Assert.Equal(new[] { "sum Baustelle", "EG", "Mauerwerk", "sum Wand", "EG/Raum 1" },
                Texts(await filter.PerformFilterAsync(list, eg)));
        }

        [Fact]
        public async Task FilterHidesPreliminaryRemarksOrAdvanceMeasurements()
        {
            using var app = new ProjectsFixture();
            var list = await PhoneList(app);
            var filter = app.Get<IProjectDataViewModelFilterService>();
            var none = new List<ProjectDataGliederungFilterModel>();

            // The remark item's Hpos is empty even though its row has HPos "000".
            Assert.Equal("", list[0].Hpos);
            // Turning preliminary off drops items 0 to 2. Turning advance off drops only Decke,
            // the row whose Soll and Ist are both 0.
            Assert.Equal(new[] { "Mauerwerk", "Wand", "sum Wand", "EG/Raum 1", "OG/Raum 2", "Decke", "Dach", "sum Ziegel", "DG" },
                Texts(await filter.PerformFilterAsync(list, new ProjectDataFilterModel(none, false, true))));
            Assert.Equal(new[] { "Vorbemerkung", "sum Baustelle", "EG", "Mauerwerk", "Wand", "sum Wand", "EG/Raum 1", "OG/Raum 2", "Dach", "sum Ziegel", "DG" },
                Texts(await filter.PerformFilterAsync(list, new ProjectDataFilterModel(none, true, false))));
        }

        [Fact]
        public async Task TabletListCombinesCellsAndALevelKeepsCellsOfItsPositionGroup()
        {
            using var app = new ProjectsFixture();
            foreach (var row in new[]
            {
                Row("100", "100", null, "Rohbau", co: "K"),
                Row("101", "100", null, "*****", co: "K"),
                Row("102", "100", null, "Zusatz", co: "K"),
                Row("110", "100", "10", "Hinweis a", co: "H"),
                Row("111", "100", "10", "Hinweis b", co: "H"),
                Row("112", "100", "10", "Menge", "m", 3, co: "H"),
                Row("200", "200", null, "Dach", co: "M"),
                Row("201", "200", null, "Steil", co: "M"),
                Row("210", "200", "20", "Ziegel", "m2", 5, 0, g1: "DG"),
                Row("211", "200", "20", "Ziegel", "m2", 2, 0, g1: "OG"),
                Row("300", "300", null, "Abbruch", co: "K"),
            })
            {
                await app.Insert(row);
            }
            // With combineCells, the K rows 100 to 102 give one item with Rohbau as main text and
            // Zusatz as additional text, and the "*****" row shows in neither. The first two H
            // rows join into "Hinweis a Hinweis b", while Menge, with unit m and Soll 3, stays a
            // simple item. The M rows join into "Dach Steil".
            var list = await app.Get<IProjectDataViewModelService>().LoadProjectDataAsync("P1", null, combineCells: true);

            Assert.Equal(new[] { "Multi Rohbau+Zusatz", "Multi Hinweis a Hinweis b+", "Simple Menge+", "Multi Dach Steil+",
                "Summary Ziegel+", "Gliederung DG+", "Gliederung OG+", "Simple Abbruch+" },
                list.Select(i => $"{i.GetType().Name.Replace("ProjectData", "").Replace("ListItemViewModel", "")} {i.MainText}+{i.AdditionalText}"));
            // The summary adds the Soll of both Ziegel rows: 5 + 2 = 7.
            Assert.Equal(7m, list[4].Soll);

            var filter = app.Get<IProjectDataViewModelFilterService>();
            var og = new ProjectDataFilterModel(new[] { new ProjectDataGliederungFilterModel("OG", 0, true) }, true, true);
            // Filtering on OG keeps the combined Dach Steil title, the Ziegel summary and the OG
            // section; every other item has no OG section and drops out.
            Assert.Equal(new[] { "Dach Steil", "sum Ziegel", "OG" }, Texts(await filter.PerformFilterAsync(list, og)));
        }
    }
}

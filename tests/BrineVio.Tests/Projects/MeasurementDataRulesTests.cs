using System;
using System.Linq;
using System.Threading.Tasks;
using BrineVio.Core.Models.Azure;
using BrineVio.Core.Models.Projects.MeasurementData;
using BrineVio.Core.Services.Projects;
using BrineVio.Core.ViewModels.Projects.MeasurementData;
using BrineVio.Tests.Support;
using Xunit;

namespace BrineVio.Tests.Projects
{
    /// <summary>
    /// MeasurementDataViewModel built by the container on the local store: rows are created, edited and deleted in
    /// memory and written, with the position recomputed, on save.
    /// </summary>
    public class MeasurementDataRulesTests
    {
        static async Task<(ProjectDataTableModel, MeasurementDataViewModel)> Open(ProjectsFixture app)
        {
            var wall = await app.Insert(new ProjectDataTableModel { FkPrjKey = "P1", Nr = "110", HPos = "100", Text = "Wand", EinH = "m2", Soll = 10, Gliederung1 = "EG" });
            var vm = app.Make<MeasurementDataViewModel>();
            vm.Prepare(wall);
            return (wall, vm);
        }

        static ProjectMeasurementDataTableModel Row(ProjectDataTableModel parent, decimal menge, int day, string formula = "", bool synced = false) =>
            new ProjectMeasurementDataTableModel
            {
                FkPrjKey = "P1", FkNr = parent.Nr, ProjectDataGuid = parent.Id, Menge = menge, Formel = formula,
                SavedDate = new DateTime(2024, 5, day), Synced = synced,
            };

        [Fact]
        public async Task ANewRowNeedsAParsableQuantityAndIsStoredOnSave()
        {
            using var app = new ProjectsFixture();
            var (wall, vm) = await Open(app);
            await vm.RefreshAsync();
            var creator = vm.CreatorViewModel;
            Assert.Equal(MeasurementDataCreatorMode.M2, creator.Mode);

            creator.NewQuantityStr = "zwei";
            vm.CreateNewCommand.Execute(null);
            Assert.Empty(vm.MeasurementDataList);
            Assert.Equal("zwei", creator.NewQuantityStr);
            Assert.False(vm.AzureModelChanged);

            creator.NewText = "Nord";
            Assert.True(creator.TrySetNewFormula("2*3"));
            vm.CreateNewCommand.Execute(null);
            var item = Assert.Single(vm.MeasurementDataList);
            Assert.Equal(("Nord", "6.000", "2.000*3.000"), (item.Text, item.QuantityStr, item.Formula));
            Assert.Equal(("", ""), (creator.NewText, creator.NewQuantityStr));
            Assert.True(vm.AzureModelChanged);
            Assert.Empty(await app.All<ProjectMeasurementDataTableModel>());

            await vm.SaveChangesAsync();
            var stored = Assert.Single(await app.All<ProjectMeasurementDataTableModel>());
            Assert.Equal(("Nord", 6m, "2.000*3.000", wall.Id, "EG"), (stored.Text, stored.Menge, stored.Formel, stored.ProjectDataGuid, stored.Gliederung1));
            Assert.Equal(6m, (await app.Get<IProjectsService>().GetProjectDataAsync(wall.Id)).Ist);
        }

        [Fact]
        public async Task EditedDeletedAndMarkedRowsAreWrittenOnSave()
        {
            using var app = new ProjectsFixture();
            var (wall, vm) = await Open(app);
            var r1 = await app.Insert(Row(wall, 2, 2, "1.000*2.000"));
            var r2 = await app.Insert(Row(wall, 3, 3));
            var r3 = await app.Insert(Row(wall, 1, 1, synced: true));
            await vm.RefreshAsync();
            Assert.Equal(new[] { r3.Id, r1.Id, r2.Id }, vm.MeasurementDataList.Select(i => i.Model.Id));
            Assert.Equal(new[] { false, true, true }, vm.MeasurementDataList.Select(i => i.IsEditable));
            var (i1, i2) = (vm.MeasurementDataList[1], vm.MeasurementDataList[2]);

            i1.QuantityStr = "5";
            Assert.Equal("", i1.Formula);
            Assert.True(i1.TrySetFormula("2*2"));
            Assert.Equal("4.000", i1.QuantityStr);
            vm.DeleteCommand.Execute(i2);
            Assert.Equal(5m, vm.CurrentSum);
            ((IMeasurementDataCommands)vm).MarkAsSyncedCommand.Execute(i1);
            Assert.Single(app.Dialogs.Toasts);

            await vm.SaveChangesAsync();
            var stored = (await app.All<ProjectMeasurementDataTableModel>()).ToDictionary(m => m.Id);
            Assert.False(stored.ContainsKey(r2.Id));
            Assert.Equal((4m, "2.000*2.000", true), (stored[r1.Id].Menge, stored[r1.Id].Formel, stored[r1.Id].Synced));
            var pd = await app.Get<IProjectsService>().GetProjectDataAsync(wall.Id);
            Assert.Equal((5m, 5m), (pd.Ist.Value, pd.Diff.Value));

            await vm.RefreshAsync();
            Assert.DoesNotContain(vm.MeasurementDataList, i => i.IsEditable);
        }
    }
}

/*
 * Builds project reports end to end with the real services over a temporary documents folder, then
 * reads the written PDF back to check page count, metadata, words and the sizes of embedded
 * images. The constructor wires settings holding a saved user, the Easy Tables store, the projects
 * and pictures services and the PDF generator around one XfiniumPdfAdapter. Tests store positions
 * and measurements through these services, drop photos into Photos/<number>/<id>, and then call
 * GenerateProjectPdfAsync followed by GetPdfFullPathAsync. Other tests drive the visitors
 * directly: the image visitor pairs photos into picture rows, the measurement visitor lists a
 * row's measurements, and the generator visitor writes cells into a flow table. Dispose releases
 * the tables service and restores HOME.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using BrineVio.Core.Adapters;
using BrineVio.Core.Helpers;
using BrineVio.Core.Models.API;
using BrineVio.Core.Models.Azure;
using BrineVio.Core.Models.PDF.Cells;
using BrineVio.Core.Services.Azure;
using BrineVio.Core.Services.PDF;
using BrineVio.Core.Services.Pictures;
using BrineVio.Core.Services.Projects;
using BrineVio.Droid.Adapters;
using BrineVio.PDF;
using BrineVio.Tests.Support;
using Microsoft.Extensions.Logging.Abstractions;
using SkiaSharp;
using UglyToad.PdfPig;
using Xfinium.Pdf.FlowDocument;
using Xfinium.Pdf.Graphics;
using Xamarin.Essentials.Implementation;
using Xunit;

namespace BrineVio.Tests.Pdf
{
    /// <summary>
    /// The project report through PdfGeneratorService, its visitors and XfiniumPdfAdapter, on positions and
    /// measurements kept in the app's local store (MyDocuments is a temp folder), read back with PdfPig.
    /// </summary>
    public sealed class PdfReportTests : IDisposable
    {
        /// <summary>
        /// Field initializers run before the constructor body, so the real HOME is captured here
        /// before the constructor swaps it, and Dispose puts it back.
        /// </summary>
        private readonly string _home = Environment.GetEnvironmentVariable("HOME");
        private readonly string _docs;
        private readonly AzureEasyTablesService _tables;
        private readonly ProjectsService _projects;
        private readonly PicturesService _pictures;
        private readonly PdfGeneratorService _pdf;

        public PdfReportTests()
        {
            // On .NET for Unix, MyDocuments resolves from HOME, so the next call returns a folder
            // inside the temp directory, where the photos and signatures of each test are written.
            Environment.SetEnvironmentVariable("HOME", Repo.TempFolder());
            _docs = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments, Environment.SpecialFolderOption.Create);
            var locale = new LocaleAdapter(new DeviceInfoAdapter(), null, NullLogger<LocaleAdapter>.Instance);
            // Settings live in memory only. The saved Prename and Name become the PDF author "Max
            // Muster" that the first report checks.
            var settings = new SettingsAdapter(new PreferencesImplementation(), new InMemorySettings()) { UsePermanentSettings = false };
            settings.SaveUserInformation("max", "pw",
                new LoginResponseModel { Data = new LoginResponseModel.DataModel { Username = "max", Prename = "Max", Name = "Muster", AdrNr = 4711 } },
                new LoginResponseModel.DomainModel { Name = "d1" });
            var files = new LocalFileStorageAdapter();
            _tables = new AzureEasyTablesService(NullLogger<AzureEasyTablesService>.Instance, new NativeHttpAdapter());
            _projects = new ProjectsService(NullLogger<ProjectsService>.Instance, _tables, settings);
            _pictures = new PicturesService(_tables, null, files, null, locale, NullLogger<PicturesService>.Instance);
            _pdf = new PdfGeneratorService(_projects, _pictures, settings, new XfiniumPdfAdapter(locale, NullLogger<XfiniumPdfAdapter>.Instance),
                files, locale, NullLogger<PdfGeneratorService>.Instance);
        }

        public void Dispose()
        {
            _tables.Dispose();
            Environment.SetEnvironmentVariable("HOME", _home);
        }

        /// <summary>
        /// Every position belongs to project P1 with number 10, so its photos sit under
        /// Photos/10/&lt;id&gt;. UPos is the id, and the text is "Wand " plus the id, which the
        /// reports show as "Wand A1" or "Wand R39".
        /// </summary>
        private static ProjectDataTableModel Position(string id, string co = null) =>
            new ProjectDataTableModel { Id = id, FkPrjKey = "P1", Nr = "10", HPos = "01", UPos = id, Text = "Wand " + id, EinH = "m2", Soll = 20, Co = co };

        private async Task<ProjectDataTableModel> Store(ProjectDataTableModel model)
        {
            await (await _tables.GetTableAsync<ProjectDataTableModel>()).InsertAsync(model);
            return model;
        }

        /// <summary>
        /// The last column is the row's Ist, taken as 0 when unset, in humanized form; for example,
        /// 10 becomes "10.000" in the first report.
        /// </summary>
        private static PdfRowProjectDataModel Row(ProjectDataTableModel m) =>
            new PdfRowProjectDataModel(m, m.HPos, m.UPos, m.Text, m.EinH, (m.Ist ?? 0).ToHumanizedString());

        /// <summary>
        /// Writes a single-colour bitmap of the given size to path, creating its folder first. It
        /// uses PNG when the path ends in "png" and JPEG at quality 90 otherwise, and the size lets
        /// the PDF checks recognise the image.
        /// </summary>
        private static string Image(string path, int width, int height, SKColor color)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            using (var bitmap = new SKBitmap(width, height))
            {
                bitmap.Erase(color);
                using (var data = bitmap.Encode(path.EndsWith("png") ? SKEncodedImageFormat.Png : SKEncodedImageFormat.Jpeg, 90))
                    File.WriteAllBytes(path, data.ToArray());
            }
            return path;
        }

        /// <summary>
        /// A null id puts the photo directly under the number folder, because Path.Combine skips
        /// the empty part; the image visitor hands such a photo to summary rows.
        /// </summary>
        private string Photo(string nr, string id, string name, int width = 64, int height = 48) =>
            Image(Path.Combine(_docs, "Photos", nr, id ?? string.Empty, name), width, height, SKColors.Green);

        private static string Words(UglyToad.PdfPig.Content.Page page) => string.Join(" ", page.GetWords().Select(w => w.Text));

        [Fact]
        public async Task DetailedReportShowsHeaderRowsMeasurementsOfThePeriodAndTotalsButNoPhotos()
        {
            var a = await Store(Position("A1"));
            var b = await Store(Position("B2"));
            await _projects.CreateMeasurementDataAsync(a, "Wand", 6, "2*3", new DateTime(2024, 3, 5, 14, 30, 0));
            await _projects.CreateMeasurementDataAsync(a, "Decke", 4, null, new DateTime(2024, 3, 4, 23, 59, 0));
            await _projects.CreateMeasurementDataAsync(b, null, 2.5m, "2.5", new DateTime(2024, 3, 7, 18, 0, 0));
            // The second read picks up the Ist the measurements produced. a holds 6 + 4 = 10,
            // counting Decke even though it lies before the period, and b holds 2.5, so the sum
            // row reads 12.500.
            a = await _projects.GetProjectDataAsync("A1");
            b = await _projects.GetProjectDataAsync("B2");
            Photo("10", "A1", "p.jpg");
            var rows = new PdfRowProjectDataModelBase[]
            {
                Row(a), Row(b),
                new PdfRowSummaryProjectDataModel(Position("S"), "", "", "Summe", "m2", (a.Ist.Value + b.Ist.Value).ToHumanizedString()),
            };

            // The fourth argument asks for details, the period runs from 5 to 7 March, and the
            // last false leaves photos out. Error supplies the failure message if generation
            // returns false.
            Assert.True(await _pdf.GenerateProjectPdfAsync("P1", "Projekt 4711 Neubau", rows, true, new DateTime(2024, 3, 5), new DateTime(2024, 3, 7), false), _pdf.Error);

            using (var doc = PdfDocument.Open(await _pdf.GetPdfFullPathAsync("P1")))
            {
                Assert.Equal(1, doc.NumberOfPages);
                Assert.Equal("Max Muster", doc.Information.Author);
                Assert.Equal("Aufmaß-App", doc.Information.Creator);
                Assert.Equal("Projekt 4711 Neubau", doc.Information.Title);
                var page = doc.GetPage(1);
                var text = Words(page);
                // The text and formula of a measurement are joined by " / ", and b's measurement
                // has no text, so only "2.5" shows. The one at 18:00 on 7 March is listed even
                // though the period's end is 7 March at midnight, so the last day counts in full.
                foreach (var expected in new[] { "Projekt 4711 Neubau", "HPos UPos Text ME Datum Menge Ist", "Wand A1", "Wand / 2*3 05.03.2024 6.000",
                    "2.5 07.03.2024 2.500", "10.000", "Summe m2 12.500", "Unterschrift Auftraggeber", DateTime.Now.ToString("dd.MM.yyyy") })
                {
                    Assert.Contains(expected, text);
                }
                // Decke, at 23:59 on 4 March, lies before the start of the period and is left out.
                Assert.DoesNotContain("Decke", text);
                // Only the logo and the signature placeholder.
                Assert.Equal(new[] { "4x3", "584x123" }, page.GetImages().Select(i => $"{i.WidthInSamples}x{i.HeightInSamples}").OrderBy(s => s));
            }
        }

        [Fact]
        public async Task ReportWithPhotosAddsTheirImagesAndFlowsOntoMorePages()
        {
            // Forty stored rows overflow one page. R0 gets three photos of distinct sizes, and the
            // number folder gets one more, which goes to the summary row.
            var rows = new List<PdfRowProjectDataModelBase>();
            for (int i = 0; i < 40; i++)
            {
                rows.Add(Row(await Store(Position("R" + i))));
            }
            Photo("10", "R0", "a.jpg", 120, 90);
            Photo("10", "R0", "b.png", 100, 50);
            Photo("10", "R0", "c.jpg", 80, 60);
            Photo("10", null, "s.jpg", 70, 70);
            rows.Add(new PdfRowSummaryProjectDataModel(Position("S"), "", "", "Summe", "m2", "0.000"));

            Assert.True(await _pdf.GenerateProjectPdfAsync("P2", "Projekt", rows, false, null, null, true), _pdf.Error);

            using (var doc = PdfDocument.Open(await _pdf.GetPdfFullPathAsync("P2")))
            {
                Assert.Equal(2, doc.NumberOfPages);
                var images = doc.GetPages().SelectMany(p => p.GetImages()).Select(i => $"{i.WidthInSamples}x{i.HeightInSamples}").OrderBy(s => s);
                // The four photo sizes appear alongside the 4x3 and 584x123 images also seen in
                // the first report, each once across both pages.
                Assert.Equal(new[] { "100x50", "120x90", "4x3", "584x123", "70x70", "80x60" }, images);
                Assert.Contains("Wand R39", Words(doc.GetPage(2)));
                // The signature block follows the rows, so it moves to page 2 together with the
                // last position, R39.
                Assert.DoesNotContain("Unterschrift", Words(doc.GetPage(1)));
                Assert.Contains("Unterschrift Auftraggeber", Words(doc.GetPage(2)));
            }
        }

        [Fact]
        public async Task SignatureReplacesThePlaceholderOnTheLastPageAndCanBeSignedAgain()
        {
            var rows = new List<PdfRowProjectDataModelBase>();
            for (int i = 0; i < 40; i++)
            {
                // These rows are never stored; without details or photos the report still comes to
                // two pages.
                rows.Add(Row(Position("R" + i)));
            }
            Assert.True(await _pdf.GenerateProjectPdfAsync("P3", "Projekt", rows, false, null, null, false), _pdf.Error);
            var path = await _pdf.GetPdfFullPathAsync("P3");

            // 400x300 dp at the stand-in screen's density 2.
            foreach (var color in new[] { SKColors.Black, SKColors.Blue })
            {
                var jpeg = Image(Path.Combine(_docs, "Signatures", "P3.jpg"), 800, 600, color);
                // Signing twice, first black and then blue, rewrites the same file and leaves no
                // ".tmp" behind. Page 1 keeps only its 584x123 image, and page 2 holds only the
                // newest signature, whose bytes equal the JPEG file, so the JPEG is embedded
                // unchanged.
                await _pdf.InsertSignatureAsync(path, jpeg);

                Assert.False(File.Exists(path + ".tmp"));
                using (var doc = PdfDocument.Open(path))
                {
                    Assert.Equal(2, doc.NumberOfPages);
                    Assert.Equal(new[] { "584x123" }, doc.GetPage(1).GetImages().Select(i => $"{i.WidthInSamples}x{i.HeightInSamples}"));
                    var signature = Assert.Single(doc.GetPage(2).GetImages());
                    Assert.Equal((800, 600), (signature.WidthInSamples, signature.HeightInSamples));
                    Assert.Equal(File.ReadAllBytes(jpeg), signature.RawBytes.ToArray());
                }
            }
        }

        [Fact]
        public async Task GenerationRefusesAPeriodWithoutDetailsAndReportsAFailureUntilTheNextRun()
        {
            var rows = new[] { Row(Position("A1")) };
            // Thrown by the call itself, before a task starts.
            Assert.IsType<ArgumentException>(Record.Exception(() => { _ = _pdf.GenerateProjectPdfAsync("P4", "Projekt", rows, false, DateTime.Today, null, false); }));
            Assert.IsType<ArgumentNullException>(Record.Exception(() => { _ = _pdf.GenerateProjectPdfAsync("P4", "Projekt", null, false, null, null, false); }));

            // Overwrites a fresh photo of A1 with plain text. With photos included, generation
            // then returns false and sets Error, and the next run without photos succeeds and
            // clears Error to null.
            File.WriteAllText(Photo("10", "A1", "x.jpg"), "not a picture");
            Assert.False(await _pdf.GenerateProjectPdfAsync("P4", "Projekt", rows, false, null, null, true));
            Assert.NotNull(_pdf.Error);

            Assert.True(await _pdf.GenerateProjectPdfAsync("P4", "Projekt", rows, false, null, null, false));
            Assert.Null(_pdf.Error);
        }

        [Fact]
        public async Task ImageVisitorPairsThePhotosOfARowOrOfItsNumberForSummaries()
        {
            var a = Position("A1");
            var photos = new[] { Photo("10", "A1", "a.jpg"), Photo("10", "A1", "b.png"), Photo("10", "A1", "c.jpg") };
            var own = Photo("10", null, "s.jpg");
            Photo("11", "B1", "other.jpg");
            var visitor = new PdfImageChildrenVisitor(_pictures);

            // Three photos give two picture rows: the first holds two paths, and the second holds
            // one with SecondFilePath null. The paths are sorted before comparing, so only the set
            // is fixed, and the B1 photo under number 11 is never picked.
            var data = (await Row(a).AcceptAsync(visitor)).ToList();
            var gliederung = (await new PdfRowProjectDataGliederungModel(a, "", "", "", "", new string[4]).AcceptAsync(visitor)).ToList();
            var summary = (await new PdfRowSummaryProjectDataModel(a, "", "", "", "", "").AcceptAsync(visitor)).ToList();

            Assert.Equal(2, data.Count);
            Assert.Equal(photos, new[] { data[0].FirstFilePath, data[0].SecondFilePath, data[1].FirstFilePath }.OrderBy(p => p));
            Assert.Null(data[1].SecondFilePath);
            // A Gliederung row of the same position gets the same pairs as its data row.
            Assert.Equal(data.Select(r => r.FirstFilePath + r.SecondFilePath), gliederung.Select(r => r.FirstFilePath + r.SecondFilePath));
            // A summary row takes only the photo lying directly under its number folder,
            // Photos/10.
            Assert.Equal((own, null), (Assert.Single(summary).FirstFilePath, summary[0].SecondFilePath));
        }

        [Fact]
        public async Task AusmassVisitorListsTheMeasurementsOfARowButNoneForSummaries()
        {
            var a = await Store(Position("A1"));
            await _projects.CreateMeasurementDataAsync(a, "Wand", 1.5m, null, new DateTime(2020, 1, 1));
            await _projects.CreateMeasurementDataAsync(a, "", 2, "1*2", new DateTime(2030, 1, 1));
            var visitor = new PdfAusmassChildrenVisitor(_projects);
            // With no period set, both measurements count, the one in 2020 and the one in 2030.
            visitor.SetPeriod(null, null);

            var gliederung = await new PdfRowProjectDataGliederungModel(a, "", "", "", "", new string[4]).AcceptAsync(visitor);
            var summary = await new PdfRowSummaryProjectDataModel(a, "", "", "", "", "").AcceptAsync(visitor);

            // An empty text leaves the formula "1*2" alone, without the " / " separator seen when
            // both are set, while the summary row gets no measurements.
            Assert.Equal(new[] { "Wand 01.01.2020 1.500", "1*2 01.01.2030 2.000" }, gliederung.Select(r => $"{r.Text} {r.Date} {r.Quantity}"));
            Assert.Empty(summary);
        }

        [Fact]
        public void GeneratorVisitorFillsEveryColumnOfItsLayoutAndStylesRowsByKind()
        {
            var jpeg = Photo("10", "A1", "a.jpg");
            var png = Photo("10", "A1", "b.png");
            var gliederungs = new[] { "Erdgeschoss", null, "Bad", "Treppenhaus Nord" };
            // The plain layout has 8 columns and the extended one 10; both runs feed the same
            // rows, so the two results can be compared.
            foreach (var (extended, columns) in new[] { (false, 8), (true, 10) })
            {
                var table = new PdfFlowTableContent(columns);
                var visitor = new PdfGeneratorVisitor(table, new double[] { 1, 5 }, extended);
                new PdfRowHeaderModel("HPos", "UPos", "Text", "ME", "Datum", "Menge", "Ist").Accept(visitor);
                foreach (var co in new[] { "M", "K", "T", null })
                {
                    // Rows 1 to 4 of the table are data rows with Co M, K, T and none; row 0 is
                    // the header.
                    Row(Position("A1", co: co)).Accept(visitor);
                }
                new PdfRowProjectDataGliederungModel(Position("A1"), "01", "", "m2", "1.000", gliederungs).Accept(visitor);
                new PdfRowProjectPictureModel(jpeg, png).Accept(visitor);
                new PdfRowProjectPictureModel(png, null).Accept(visitor);
                var ausmass = new PdfRowProjectAusmassDataModel("Wand", "05.03.2024", "6.000");
                // Only the extended layout takes a measurement row; the plain one throws
                // InvalidOperationException.
                if (extended)
                    ausmass.Accept(visitor);
                else
                    Assert.Throws<InvalidOperationException>(() => ausmass.Accept(visitor));

                var rows = table.Rows.ToList();
                // In both layouts the column spans of every row add up to the table's column
                // count.
                Assert.All(rows, r => Assert.Equal(columns, r.Cells.Sum(c => (int)c.ColSpan)));
                var styles = rows.Skip(1).Take(4).Select(r => (PdfFlowTableStringCell)r.Cells[2])
                    .Select(c => $"{((PdfStandardFont)c.Font).Face} {c.Font.Size} {c.Color.Color.B}");
                // Cell 2 is styled by Co. M is bold at 12 pt and K bold at 10 pt, both with blue
                // component 210, T is bold at 10 pt with blue 0, and a row without Co is regular
                // at 10 pt.
                Assert.Equal(new[] { "HelveticaBold 12 210", "HelveticaBold 10 210", "HelveticaBold 10 0", "Helvetica 10 0" }, styles);
                var split = rows[5].Cells.Skip(2).Take(4).Select(c => ((PdfFlowTableStringCell)c).Content.Replace(Environment.NewLine, "|"));
                // Gliederung values get line breaks. In the plain layout "Erdgeschoss" breaks
                // after 10 letters and "Treppenhaus Nord" stays whole; in the extended layout
                // "Erdgeschoss" breaks after 7 and "Treppenhaus Nord" breaks before its space. A
                // null value shows as empty.
                Assert.Equal(extended ? new[] { "Erdgesc|hoss", "", "Bad", "Treppenhaus| Nord" } : new[] { "Erdgeschos|s", "", "Bad", "Treppenhaus Nord" }, split);
                // Row 6 is the picture row built from the JPEG and the PNG, and its cell 3 holds a
                // PdfPngImage.
                Assert.IsType<PdfPngImage>(((PdfFlowTableImageCell)rows[6].Cells[3]).Content);
            }
        }
    }
}

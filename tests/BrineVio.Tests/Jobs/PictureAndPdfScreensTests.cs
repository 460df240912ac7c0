/*
 * Runs the app on a tablet with the servers of PictureAndPdfScreensData, plus Azurite where
 * pictures may upload. It checks pictures, drawing, the signature and the PDF report, both on the
 * screen dumps and in the files the app writes under its Documents folder. PicturesTab and
 * PdfGenerator are the opening steps, so each script's own commands start at s[10] and s[8]
 * respectively.
 */
using System.IO;
using System.Linq;
using BrineVio.Tests.Support;
using SkiaSharp;
using UglyToad.PdfPig;
using Xunit;
using static BrineVio.Tests.Support.PictureAndPdfScreensData;

namespace BrineVio.Tests.Jobs
{
    /// <summary>Pictures of a position (camera, gallery, drawing, deletion), the signature and the PDF report, on a tablet.</summary>
    public class PictureAndPdfScreensTests
    {
        private static readonly string[] PicturesTab = { "wait 2", "tap 3", "wait 3", "select 10", "wait 2", "tap 21", "wait 2", "tap 50", "wait 2" };
        private static readonly string[] PdfGenerator = { "wait 2", "tap 3", "wait 3", "select 10", "wait 2", "tap 3", "wait 2" };

        /// <summary>
        /// Copies live under Photos/&lt;nr&gt;/&lt;data id&gt;. GetFiles throws when that folder is
        /// absent, so an empty result also means the folder exists.
        /// </summary>
        private static string[] Photos(AppSession app) => Directory.GetFiles(Path.Combine(app.Documents, "Photos", "10", "D1"));

        [Fact]
        public void PicturesFromTheInAppCameraAndWithTheSettingOffFromTheSystemCameraAreCopiedAndListed()
        {
            using (var servers = Servers())
            using (var azurite = StandInProcess.Azurite())
            {
                var app = Session(servers, azurite);
                // The first run adds a picture from the in-app camera. The second turns switch 14
                // off in settings and adds one from the system camera, and both copies must equal
                // the camera file.
                var s = app.Run(PicturesTab.Concat(new[] { "tap 30", "choose 34", "wait 2", "tap 34", "wait 2" }).ToArray());
                var t = app.Run("wait 2", "tap 1", "select 15", "toggle 14", "tap 1", "select 23", "wait 2", "select 10", "wait 2", "tap 21",
                    "wait 2", "tap 50", "wait 3", "tap 30", "choose 36", "wait 2");

                Assert.Contains("34  button: icon-f030", s[12]);
                Assert.Contains("31    row: [image]\n 32      button: icon-f2ed\n 33      button: icon-f044\n", s[14]);
                Assert.Contains("14  switch [ ]", t[4]);
                // The second picture row shows one button where the first shows two.
                Assert.Contains("31    row: [image]\n 32      button: icon-f2ed\n 33      button: icon-f044\n 34    row: [image]\n 35      button: icon-f2ed\n 36  button: Aufmaß", t[16]);
                Assert.Equal(2, Photos(app).Length);
                Assert.All(Photos(app), p => Assert.Equal(File.ReadAllBytes(app.Environment["STANDIN_CAMERA"]), File.ReadAllBytes(p)));
            }
        }

        [Fact]
        public void APictureFromTheGalleryIsCopiedListedAndDeleted()
        {
            using (var servers = Servers())
            {
                var app = Session(servers);
                // The gallery dialog offers a.jpg, and deleting the picture after confirming
                // removes both its row and its file.
                var s = app.Run(PicturesTab.Concat(new[] { "tap 30", "choose 33", "choose 33", "tap 32", "choose 36" }).ToArray());

                Assert.Contains("-- dialog: Gallery --\n 33  option: a.jpg\n", s[11]);
                Assert.Contains("31    row: [image]\n", s[12]);
                Assert.Contains("Möchten Sie das Bild", s[13]);
                Assert.DoesNotContain("row: [image]", s[14]);
                Assert.Empty(Photos(app));
            }
        }

        [Fact]
        public void LeavingTheDrawingAsksAndSavesTheStrokesIntoThePicture()
        {
            using (var servers = Servers())
            {
                var app = Session(servers);
                // A gallery picture whose file is larger than the drawn JPEG: noise without red, as a PNG.
                using (var noise = new SKBitmap(320, 240))
                {
                    // A fixed seed writes the same file on every run.
                    var random = new System.Random(1);
                    noise.Pixels = noise.Pixels.Select(_ => new SKColor(0, (byte)random.Next(256), (byte)random.Next(256))).ToArray();
                    File.WriteAllBytes(Path.Combine(app.Environment["STANDIN_GALLERY"], "a.jpg"), noise.Encode(SKEncodedImageFormat.Png, 100).ToArray());
                }
                // Leaving the canvas asks whether to save. Choosing to save writes the strokes
                // into the picture, whose copy must then show more than 300 clearly red pixels.
                var s = app.Run(PicturesTab.Concat(new[] { "tap 30", "choose 33", "choose 33", "tap 33", "wait 1",
                    "draw 41 100,400 400,800 700,400", "tap 36", "choose 42", "wait 2" }).ToArray());

                Assert.Contains("41  [DrawingCanvasView", s[14]);
                Assert.Contains("-- dialog: Zeichnung speichern --", s[16]);
                Assert.DoesNotContain("DrawingCanvasView", s[18]);
                Assert.True(Pixels(Photos(app).Single(), c => c.Red > c.Blue + 50) > 300);
                // The file holds the drawn JPEG alone, ending with its end marker.
                Assert.Equal(new byte[] { 0xFF, 0xD9 }, File.ReadAllBytes(Photos(app).Single()).TakeLast(2));
            }
        }

        [Fact]
        public void TheSignatureIsSavedAsAJpegShowingTheStrokes()
        {
            using (var servers = Servers())
            {
                var app = Session(servers);
                // The strokes on the 400x300 pad are saved as Signatures/P1.jpg, which must hold
                // over 1000 near-black pixels.
                var s = app.Run(PdfGenerator.Concat(new[] { "tap 24", "wait 3", "tap 4", "draw 9 20,150 100,50 200,250 300,60 380,150", "tap 6", "wait 2" }).ToArray());

                Assert.Contains("9  [SignaturePad 400x300]", s[10]);
                Assert.DoesNotContain("SignaturePad", s[13]);
                Assert.True(Pixels(Path.Combine(app.Documents, "Signatures", "P1.jpg"), c => c.Red < 80 && c.Green < 80 && c.Blue < 80) > 1000);
            }
        }

        [Fact]
        public void TheReportWithDetailsOfADateRangeAndImagesIsSignedAndSharedByEmail()
        {
            using (var servers = Servers())
            using (var azurite = StandInProcess.Azurite())
            {
                var app = Session(servers, azurite);
                // A photo is placed in D1's folder before the run so that the report has an image
                // to include.
                Directory.CreateDirectory(Path.Combine(app.Documents, "Photos", "10", "D1"));
                File.Copy(app.Environment["STANDIN_CAMERA"], Path.Combine(app.Documents, "Photos", "10", "D1", "p.jpg"));
                var s = app.Run(PdfGenerator.Concat(new[] { "toggle 27", "type 30 2024-02-01", "type 33 2024-03-31", "toggle 36", "tap 24", "wait 3",
                    "tap 4", "draw 9 20,20 380,280", "tap 6", "wait 2", "tap 3" }).ToArray());

                Assert.Contains("(PdfViewerPage)", s[13]);
                using (var document = PdfDocument.Open(Path.Combine(app.Documents, "PDFs", "P1.pdf")))
                using (var signature = SKBitmap.Decode(Path.Combine(app.Documents, "Signatures", "P1.jpg")))
                {
                    // PdfPig's page text runs the words together, so the row's text, its date
                    // 01.03.2024 inside the typed range, and its quantity appear unspaced.
                    var text = string.Join(" ", document.GetPages().Select(p => p.Text));
                    Assert.Contains("first01.03.20243.500", text);
                    // There are three images in all, and the last page holds one as wide as the
                    // saved signature.
                    Assert.Equal(3, document.GetPages().Sum(p => p.GetImages().Count()));
                    Assert.Contains(document.GetPage(document.NumberOfPages).GetImages(), i => i.WidthInSamples == signature.Width);
                }
                // Sharing starts a chooser for an email SEND intent with the subject Aufmaß and
                // the PDF as its stream.
                Assert.Matches(@"intent started: android.intent.action.CHOOSER INTENT=\{ android.intent.action.SEND type=vnd.android.cursor.dir/email "
                    + @"SUBJECT=Aufmaß STREAM=content://com.brinevio.droid.fileprovider/\S+/PDFs/P1.pdf \(\d+ bytes\)", s[18]);
            }
        }
    }
}

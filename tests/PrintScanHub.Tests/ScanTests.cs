using DocumentDevicePortalLibrary.Entities;
using DocumentDevicePortalLibrary.Model.PullScan;
using PrintScanHub.Common;
using PrintScanHub.Controller.PullScan;
using PrintScanHub.Enum;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using Xunit;

namespace PrintScanHub.Tests
{
    /// <summary>
    /// Pull scan through the program's controllers, with the simulated scanner of
    /// Data/Scanners.txt (WIA.dll stand-in) and the CIP.dll stand-in. WPF does not load here: the
    /// steps that decode a page into a picture (Utilities.BitmapImageFromUri) or add to the lists
    /// the page binds (Utilities.RunInUiThreadSync) are not covered.
    /// </summary>
    public class ScanTests : IDisposable
    {
        /// <summary>
        /// ID of the simulated scanner; an unknown ID yields WIA_S_NO_DEVICE_AVAILABLE instead.
        /// </summary>
        private const string DEVICE_ID = @"{6BDD1FC6-810F-11D0-BEC7-08002BE2092F}\0001";
        /// <summary>
        /// A unique folder per test instance; Dispose removes it with everything in it.
        /// </summary>
        private readonly string m_Folder = Path.Combine(Path.GetTempPath(), "ScanTests-" + Guid.NewGuid().ToString("N"));

        public ScanTests()
        {
            Directory.CreateDirectory(m_Folder);
        }

        public void Dispose()
        {
            Directory.Delete(m_Folder, true);
        }

        /// <summary>
        /// Width and height of a PNG file, from its IHDR chunk.
        /// </summary>
        private static int[] PngSize(string path)
        {
            // In a PNG the 8-byte signature is followed by the IHDR chunk's length and type. Width
            // sits at bytes 16..19 and height at 20..23, big-endian; for example 00 00 00 22 gives
            // 34.
            byte[] header = File.ReadAllBytes(path).Take(24).ToArray();
            return new[] { (header[16] << 24) | (header[17] << 16) | (header[18] << 8) | header[19], (header[20] << 24) | (header[21] << 16) | (header[22] << 8) | header[23] };
        }

        private string CopyPage(string name)
        {
            string path = Path.Combine(m_Folder, name);
            // ScanPage.png is 34 x 44 pixels, as the rotate test checks.
            File.Copy(Path.Combine(AppContext.BaseDirectory, "Data", "ScanPage.png"), path);
            return path;
        }

        [Fact]
        public void ScannerCapabilitiesAreReadAndGiveThePaperSizesOfEachSource()
        {
            // Colour modes, sources and resolutions are added on the UI thread
            // (RunInUiThreadSync, WPF): this covers the ranges read before and besides them.
            ScanSettings settings = new ScanSettings();
            ScanSettingsCtrl ctrl = new ScanSettingsCtrl(settings, DEVICE_ID);

            Assert.Equal(new double[] { 0, 8500, 0, 11690 }, new[] { settings.RangeFlatbed.MinHorizontal, settings.RangeFlatbed.MaxHorizontal, settings.RangeFlatbed.MinVertical, settings.RangeFlatbed.MaxVertical });
            Assert.Equal(new double[] { 3000, 8500, 5000, 14000 }, new[] { settings.RangeFeeder.MinHorizontal, settings.RangeFeeder.MaxHorizontal, settings.RangeFeeder.MinVertical, settings.RangeFeeder.MaxVertical });
            Assert.Equal(new double[] { -1000, 1000, 1 }, new[] { settings.BrightnessSettings.OriginalMin, settings.BrightnessSettings.OriginalMax, settings.BrightnessSettings.IncrementOriginal });
            Assert.Equal(new double[] { -1000, 1000, 1 }, new[] { settings.ContrastSettings.OriginalMin, settings.ContrastSettings.OriginalMax, settings.ContrastSettings.IncrementOriginal });

            settings.SourceCurrent = new Source() { Index = (int)ScanSettings.SCAN_SOURCES.SCANER_MODE_FEEDER };
            ctrl.SourceSelectionChange();
            // Copied now, because the next SourceSelectionChange rebuilds DocumentSizeList for the
            // new source.
            List<string> feederPapers = settings.DocumentSizeList.Select(page => page.PageName).ToList();
            settings.SourceCurrent = new Source() { Index = (int)ScanSettings.SCAN_SOURCES.FLATBED };
            ctrl.SourceSelectionChange();
            List<string> flatbedPapers = settings.DocumentSizeList.Select(page => page.PageName).ToList();

            // Each source offers a different list: Legal only for the feeder, A4 for the flatbed,
            // A3 for neither.
            Assert.Contains(Properties.Resources.UID_SCAN_LEGAL, feederPapers);
            Assert.DoesNotContain(Properties.Resources.UID_SCAN_LEGAL, flatbedPapers);
            Assert.Contains(Properties.Resources.UID_SCAN_A4, flatbedPapers);
            Assert.DoesNotContain(Properties.Resources.UID_SCAN_A3, feederPapers.Concat(flatbedPapers));
            Assert.DoesNotContain(Constants.ORIGINAL, flatbedPapers);
        }

        [Fact]
        public void UnknownScannerReportsNoDeviceAndLeavesTheSettings()
        {
            ScanSettings settings = new ScanSettings();

            Assert.Equal(SCANERRORCODE.WIA_S_NO_DEVICE_AVAILABLE, new ScanSettingsCtrl(settings, "no such scanner").RegetSettingsFromScanner());
            // A failed read leaves the settings as they were: the range is still 0.
            Assert.Equal(0, settings.RangeFlatbed.MaxHorizontal);
        }

        [Fact]
        public void FeederScanWritesTwoPagesThenSendsTheDoneCode()
        {
            // Each page file goes to Utilities.BitmapImageFromUri, which decodes it with WPF; here
            // it cannot, so the program deletes the file: the watcher sees the pages written.
            ScanSettings settings = new ScanSettings();
            settings.SourceCurrent = new Source() { Index = (int)ScanSettings.SCAN_SOURCES.SCANER_MODE_FEEDER };
            settings.PageCurrent = new PageSize(4.13, 5.83, "A6", string.Empty, 0, 0);
            settings.ResolutionCurrent = new Resolution() { ResValue = 100 };
            settings.ResolutionList.Add(settings.ResolutionCurrent);
            settings.ColorCurrent = new ColorSettings() { Value = 1 };
            List<int> codes = new List<int>();
            List<string> pages = new List<string>();
            ScanProcessingCtrl ctrl = new ScanProcessingCtrl(settings);
            // The completion event passes its code as the sender, a boxed int.
            ctrl.EventScanningComplete += (sender, e) => codes.Add((int)sender);

            // The watcher starts before scanning, so no page file is created unseen. The program
            // deletes each file afterwards, so the Created events are the only trace.
            using (FileSystemWatcher watcher = new FileSystemWatcher(m_Folder))
            {
                // Watcher events arrive on other threads, hence the lock.
                watcher.Created += (sender, e) => { lock (pages) { pages.Add(e.Name); } };
                watcher.EnableRaisingEvents = true;

                Assert.True(ctrl.StartScanning(m_Folder, DEVICE_ID));
                // Waits at most 50 x 100 ms = 5 s for two pages.
                for (int wait = 0; wait < 50 && pages.Count < 2; wait++)
                {
                    Thread.Sleep(100);
                }
            }

            Assert.Equal(new[] { 120, 100 }, codes);
            Assert.Equal(new[] { "Page1.png", "Page2.png" }, pages.OrderBy(name => name));
        }

        [Fact]
        public void RotateWritesEditFilesOfTheTurnedSize()
        {
            // ScanEditCtrl then reads the edit file with WPF (BitmapImageFromUri): this covers the
            // edits it hands to RotateProcessing. CropProcessing is not covered: its crop area is
            // a WPF Rect.
            ImageInfo page = new ImageInfo() { Index = 1, PathImageOriginal = CopyPage("Page1.png"), Angle = 90 };
            // The edit file is named after the page index plus "A", in the original's folder:
            // Index 1 gives 1A.png.
            string rotated = new RotateProcessing().SaveImageTemp(page);

            Assert.Equal(Path.Combine(m_Folder, "1A.png"), rotated);
            // A 90-degree turn swaps 34 x 44 to 44 x 34; the original file is left as it was.
            Assert.Equal(new[] { 44, 34 }, PngSize(rotated));
            Assert.Equal(new[] { 34, 44 }, PngSize(page.PathImageOriginal));

            // A second edit of the page turns its edit file and replaces it.
            page.PathImageEdit = rotated;
            page.Angle = -90;
            // With an edit file present, that file is turned and overwritten in place: same path,
            // no 1AA.png, and -90 brings it back to 34 x 44.
            Assert.Equal(rotated, new RotateProcessing().SaveImageTemp(page));
            Assert.Equal(new[] { 34, 44 }, PngSize(rotated));
            Assert.False(File.Exists(Path.Combine(m_Folder, "1AA.png")));

            // An edit that turns nothing keeps the earlier edit.
            page.Angle = 0;
            // With Angle 0 the existing edit path comes back unchanged.
            Assert.Equal(rotated, new RotateProcessing().SaveImageTemp(page));
        }

        private SaveCtrl CreateSaveCtrl(bool isSaveSinglePage)
        {
            ScanSaveOption option = new ScanSaveOption();
            option.DisplayFileTypeCurrent = "PDF";
            option.IsSaveSinglePage = isSaveSinglePage;
            option.FileName = "Scan";
            SaveCtrl saveCtrl = new SaveCtrl(option, null);
            option.FileTypeCurrent = option.ListFileType.First(type => type.DisplayNameFileType == "PDF");
            option.SaveToCurrent = option.ListSaveTo[0];
            option.SaveToCurrent.PathSaveImage = m_Folder;
            // SaveTokenSource is static; a fresh source keeps a cancel from an earlier save out of
            // this one.
            SaveCtrl.SaveTokenSource = new CancellationTokenSource();
            return saveCtrl;
        }

        private static int PdfPageCount(string path)
        {
            // \b keeps "/Type /Pages" out of the count: after "Page" the "s" gives no word
            // boundary.
            return Regex.Matches(File.ReadAllText(path), @"/Type\s*/Page\b").Count;
        }

        [Fact]
        public void TwoPagesSaveAsOnePdfThenUnderTheNextFreeName()
        {
            string[] pages = { CopyPage("Page1.png"), CopyPage("Page2.png") };
            SaveCtrl saveCtrl = CreateSaveCtrl(false);

            Assert.Equal(SAVE_IMAGE_STATUS.OK, saveCtrl.SaveImage(pages).Result);
            // The same name again does not overwrite: the second file becomes Scan(1).pdf.
            Assert.Equal(SAVE_IMAGE_STATUS.OK, saveCtrl.SaveImage(pages).Result);

            Assert.Equal(2, PdfPageCount(Path.Combine(m_Folder, "Scan.pdf")));
            Assert.Equal(2, PdfPageCount(Path.Combine(m_Folder, "Scan(1).pdf")));
        }

        [Fact]
        public void TwoPagesSavedOneAPageGiveTwoPdfs()
        {
            string[] pages = { CopyPage("Page1.png"), CopyPage("Page2.png") };

            // Saving one page a file numbers the files Scan-1, Scan-2, in page order.
            Assert.Equal(SAVE_IMAGE_STATUS.OK, CreateSaveCtrl(true).SaveImage(pages).Result);

            Assert.Equal(1, PdfPageCount(Path.Combine(m_Folder, "Scan-1.pdf")));
            Assert.Equal(1, PdfPageCount(Path.Combine(m_Folder, "Scan-2.pdf")));
        }
    }
}

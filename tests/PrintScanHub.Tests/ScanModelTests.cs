using DocumentDevicePortalLibrary.Entities;
using DocumentDevicePortalLibrary.Model.PullScan;
using Xunit;

namespace PrintScanHub.Tests
{
    public class ScanModelTests
    {
        private static ScanSettings ReadScanner(string id)
        {
            ScanSettings settings = new ScanSettings();
            settings.ScannerID = id;
            settings.SourceList.Add(new Source() { SourceName = "Flatbed", Index = (int)ScanSettings.SCAN_SOURCES.FLATBED });
            settings.SourceList.Add(new Source() { SourceName = "Feeder", Index = (int)ScanSettings.SCAN_SOURCES.SCANER_MODE_FEEDER });
            settings.ResolutionList.Add(new Resolution() { ResolutionName = "300 dpi", ResValue = 300 });
            settings.RangeFlatbed.MaxHorizontal = 8500;
            settings.BrightnessSettings.OriginalMax = 1000;
            settings.SourceNameCurrent = "Feeder";
            settings.SourceCurrent = settings.SourceList[1];
            settings.BrightnessCurrent = 20;
            return settings;
        }

        [Fact]
        public void SwitchingToAnotherScannerAndBackRestoresTheFirstOnesSettings()
        {
            // As the scan page does: keep a clone, clear for the next scanner, restore the clone.
            ScanSettings capability = ReadScanner("A");
            // RestoreData must refill this same list instance, which the page binds, rather than
            // replace it.
            var boundSources = capability.SourceList;
            // The clone must not share state with capability: Clear and the edits below must leave
            // kept as it was.
            ScanSettings kept = capability.Clone();

            capability.Clear();
            capability.ScannerID = "B";
            capability.RangeFlatbed.MaxHorizontal = 1;
            capability.BrightnessSettings.OriginalMax = 1;
            capability.SourceNameCurrent = "Flatbed";
            capability.BrightnessCurrent = 0;

            Assert.Equal(2, kept.SourceList.Count);
            Assert.Equal(8500, kept.RangeFlatbed.MaxHorizontal);
            Assert.Equal(1000, kept.BrightnessSettings.OriginalMax);

            // Restores from a clone of kept, so kept stays independent of what capability later
            // does to its lists.
            capability.RestoreData(kept.Clone());

            Assert.Equal("A", capability.ScannerID);
            Assert.Same(boundSources, capability.SourceList);
            Assert.Equal(new[] { "Flatbed", "Feeder" }, new[] { capability.SourceList[0].SourceName, capability.SourceList[1].SourceName });
            Assert.Equal("Feeder", capability.SourceNameCurrent);
            Assert.Equal((int)ScanSettings.SCAN_SOURCES.SCANER_MODE_FEEDER, capability.SourceCurrent.Index);
            Assert.Equal(300, capability.ResolutionList[0].ResValue);
            Assert.Equal(8500, capability.RangeFlatbed.MaxHorizontal);
            Assert.Equal(20, capability.BrightnessCurrent);
        }
    }
}

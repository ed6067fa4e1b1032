/*
 * Checks the scanning detector that a conversion puts in metadata.Detectors, where each test
 * expects exactly one and casts it to ScanningDetectorQuantified. The second test converts twice,
 * with a Detector name only in the first memento and a DetectorMode only in the second, and
 * expects neither value to appear in the other's detector.
 */
namespace Rendario.Imaging.Tests
{
    using Rendario.Common.Metadata;
    using Xunit;
    using static TestMemento;

    /// <summary>
    /// The scanning detector that each conversion fills from the View and Detectors items.
    /// </summary>
    public class DetectorTests
    {
        [Fact]
        public void ItemsUnderDetectorsAreMappedByTheirOwnName()
        {
            Memento memento;
            var detector = (ScanningDetectorQuantified)Assert.Single(Convert(
                out memento,
                "View", Section("ActiveBeam", "Electron"),
                "Detectors", Section("ETD", Section("Name", "ETD", "Gain", 0.5, "Offset", 1.2))).Detectors);

            Assert.Equal("ETD", detector.DetectorName);
            Assert.Equal(0.5, detector.Gain.Value);
            Assert.Equal(1.2, detector.Offset.Value);
        }

        [Fact]
        public void EachConversionFillsADetectorOfItsOwn()
        {
            Memento memento;
            var first = (ScanningDetectorQuantified)Assert.Single(Convert(
                out memento,
                "View", Section("ActiveBeam", "Electron", "Detector", "ETD")).Detectors);
            var second = (ScanningDetectorQuantified)Assert.Single(Convert(
                out memento,
                "View", Section("ActiveBeam", "Electron", "DetectorMode", "SE")).Detectors);

            Assert.Equal("ETD", first.DetectorName);
            Assert.Null(first.Signal);
            // A name carried over from the first conversion would make this fail.
            Assert.Null(second.DetectorName);
        }
    }
}

namespace Rendario.Imaging.Tests
{
    using Rendario.Common.Metadata;
    using Xunit;
    using static TestMemento;

    /// <summary>
    /// MementoHelper keeps one scanning detector for every conversion, so every test that reads
    /// detector values sits in this class.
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
    }
}

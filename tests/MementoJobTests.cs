/*
 * Tests the round trip from the managed memento to the COM memento and on to quantified metadata.
 * Most tests go through TestMemento.Convert, which runs GetComMemento and then
 * CreateMementoFromCom and hands out the new memento, so one test can check both the items kept
 * and the metadata filled. Section gives every plain value the unitless unit, so a test that must
 * see other units builds its sections by hand.
 */
namespace Rendario.Imaging.Tests
{
    using System.Collections.Generic;
    using System.Drawing;
    using System.Linq;
    using Rendario.Common.Metadata;
    using Rendario.Common.Metadata.Interfaces.Quantified;
    using Xunit;
    using Com = Rendario.Imaging.gen;
    using static TestMemento;

    /// <summary>
    /// One test a job, then the rules that the conversion from the COM memento rests on.
    /// </summary>
    public class MementoJobTests
    {
        [Fact]
        public void ConvertToMetadataMapsTheActiveBeamSectionOnly()
        {
            var memento = new Memento(Section(
                "View", Section("ActiveBeam", "Electron"),
                "EBeam", Section(
                    "HighVoltage", 5000.0,
                    "Position", Section("X", 0.001),
                    "Resolution", Section("X", 1024, "Y", 768)),
                "IBeam", Section("HighVoltage", 30000.0, "WorkingDistance", 0.02)));

            IMetadataQuantified metadata = Memento.ConvertToMetadata(memento);

            Assert.Equal(BeamType.Electron, metadata.Acquisition.BeamType);
            Assert.Equal(5000.0, metadata.Optics.AccelerationVoltage.Value);
            Assert.Equal(0.001, metadata.StageSettings.StagePosition.X.Value);
            // The position is expected even though only X was given, and a missing coordinate or
            // tilt angle comes out as NaN.
            Assert.True(double.IsNaN(metadata.StageSettings.StagePosition.Y.Value));
            Assert.True(double.IsNaN(metadata.StageSettings.StagePosition.Tilt.Value.Alpha.Value));
            Assert.Equal(new Size(1024, 768), metadata.ScanSettings.ScanSize);
            // IBeam has a WorkingDistance of 0.02, so null here shows that only the active beam's
            // section is read.
            Assert.Null(metadata.Optics.WorkingDistance);
        }

        [Fact]
        public void GetComMementoKeepsEverySectionAtEveryDepth()
        {
            // Built by hand because Section would make every unit unitless, and this check must
            // see meter and radian carried into the COM items.
            var position = new MementoItemSection();
            position.AddItem("X", Com.enMementoItemUnit.MEMENTO_UNIT_meter, 0.001);
            position.AddItem("Tilt", Com.enMementoItemUnit.MEMENTO_UNIT_radian, 0.5);
            var eBeam = new MementoItemSection();
            eBeam.AddItem("HighVoltage", Com.enMementoItemUnit.MEMENTO_UNIT_volt, 5000.0);
            eBeam.AddSection("Position", position);
            var memento = new Memento(Section(
                "View", Section("ActiveBeam", "Electron"),
                "EBeam", eBeam,
                "IBeam", Section("Source", "Gallium")));

            Com.IMemento comMemento = MementoHelper.GetComMemento(memento);

            // IBeam is compared too, so GetComMemento is expected to keep the sections of inactive
            // beams.
            AssertSameItems(memento.Items.Values, comMemento.Items);
            // Find walks the dotted names through two nested sections, so this value shows that
            // the deepest level was copied.
            Assert.Equal(0.5, comMemento.Find("EBeam.Position.Tilt").Value);
        }

        [Fact]
        public void CreateMementoFromComDropsOtherBeamsAndInvalidItems()
        {
            Memento memento;
            // UserName and Current are null, so their COM items report Valid as false, and both
            // are expected to be left out along with IBeam.
            IMetadataQuantified metadata = Convert(
                out memento,
                "View", Section("ActiveBeam", "Electron", "UserName", null),
                "EBeam", Section("HighVoltage", 5000.0, "Current", null),
                "IBeam", Section("HighVoltage", 30000.0),
                "Chamber", Section("Pressure", 0.001));

            Assert.Equal(new[] { "View", "EBeam", "Chamber" }, memento.Items.Values.Select(i => i.Name));
            Assert.Equal(new[] { "ActiveBeam" }, ItemNames(memento, "View"));
            Assert.Equal(new[] { "HighVoltage" }, ItemNames(memento, "EBeam"));
            Assert.Equal(5000.0, metadata.Optics.AccelerationVoltage.Value);
            Assert.Equal(0.001, metadata.VacuumProperties.SamplePressure.Value);
        }

        /// <summary>
        /// Each row gives an active beam, its expected BeamType and the top-level sections expected
        /// to survive. The lower-case "electron" is expected to match no beam, which gives Unknown
        /// and keeps no beam section at all.
        /// </summary>
        [Theory]
        [InlineData("Ion", BeamType.Ion, new[] { "View", "IBeam", "Chamber" })]
        [InlineData("PlasmaFIB", BeamType.PlasmaFIB, new[] { "View", "OBeam", "Chamber" })]
        [InlineData("ElectronLaser", BeamType.ElectronLaser, new[] { "View", "PBeam", "Chamber" })]
        [InlineData("electron", BeamType.Unknown, new[] { "View", "Chamber" })]
        public void OnlyTheActiveBeamSectionIsKept(string activeBeam, BeamType beamType, string[] kept)
        {
            Memento memento;
            IMetadataQuantified metadata = Convert(
                out memento,
                "View", Section("ActiveBeam", activeBeam),
                "EBeam", Section("HighVoltage", 5000.0),
                "IBeam", Section("HighVoltage", 30000.0),
                "OBeam", Section(),
                "IRBeam", Section(),
                "PBeam", Section(),
                "Chamber", Section());

            Assert.Equal(kept, memento.Items.Values.Select(i => i.Name));
            Assert.Equal(beamType, metadata.Acquisition.BeamType);
            // Of the kept beam sections only IBeam holds a HighVoltage, so only the Ion row
            // expects 30000 V. OBeam and PBeam are empty and leave the voltage null.
            Assert.Equal(beamType == BeamType.Ion ? 30000.0 : (double?)null, metadata.Optics.AccelerationVoltage?.Value);
        }

        [Fact]
        public void AValueOfTheWrongTypeSkipsOnlyItsOwnField()
        {
            Memento memento;
            IMetadataQuantified metadata = Convert(
                out memento,
                "View", Section("ActiveBeam", "Electron"),
                "EBeam", Section("HighVoltage", "5 kV", "WorkingDistance", 0.004));

            Assert.Null(metadata.Optics.AccelerationVoltage);
            Assert.Equal(0.004, metadata.Optics.WorkingDistance.Value);
            // The item with the wrong type is still kept, and only its metadata field is skipped.
            Assert.Equal(new[] { "HighVoltage", "WorkingDistance" }, ItemNames(memento, "EBeam"));
        }

        [Fact]
        public void APairedValueKeepsItsYWhenItsXArrivesLater()
        {
            Memento memento;
            IMetadataQuantified metadata = Convert(
                out memento,
                "View", Section("ActiveBeam", "Electron"),
                "EBeam", Section("ScanField", Section("Height", 0.002, "Width", 0.003)));

            // Height arrives before Width, and Width is expected as X and Height as Y, so filling
            // X must keep the Y already set.
            Assert.Equal(0.003, metadata.Optics.FullScanFieldOfView.Value.X.Value);
            Assert.Equal(0.002, metadata.Optics.FullScanFieldOfView.Value.Y.Value);
        }

        [Fact]
        public void EnumNamesAreMatchedWithoutSpacesAndUnknownNamesAreIgnored()
        {
            Memento memento;
            IMetadataQuantified metadata = Convert(
                out memento,
                "View", Section("ActiveBeam", "Electron"),
                "EBeam", Section("Source", "Field Emission Gun", "LensMode", "Immersion"),
                "Chamber", Section("Mode", "Ultra Vacuum"));

            Assert.Equal(SourceType.FieldEmissionGun, metadata.Acquisition.SourceType);
            Assert.Equal(ObjectiveLensMode.Immersion, metadata.Optics.ObjectiveLensMode);
            // No member is named UltraVacuum, so the field is expected to keep Unknown, which is
            // the enum's first member and so its default.
            Assert.Equal(VacuumMode.Unknown, metadata.VacuumProperties.VacuumMode);
        }

        [Fact]
        public void AGisPortTakesItsParentsName()
        {
            Memento memento;
            IMetadataQuantified metadata = Convert(
                out memento,
                "View", Section("ActiveBeam", "Electron"),
                "GIS", Section("Port2", Section("Port", "Platinum")));

            // Port2 is the name of the section that holds the Port item, and the Port item's value
            // is the gas name.
            GisQuantified gis = Assert.Single(metadata.GasInjectionSystems);
            Assert.Equal("Port2", gis.PortName);
            Assert.Equal("Platinum", gis.GasName);
        }

        /// <summary>
        /// Single throws unless exactly one top-level item has the name, and the cast throws if
        /// that item's value is not a section.
        /// </summary>
        private static IEnumerable<string> ItemNames(Memento memento, string section)
        {
            var items = (MementoItemSection)memento.Items.Values.Single(i => i.Name == section).Value;
            return items.Values.Select(i => i.Name);
        }

        private static void AssertSameItems(IEnumerable<MementoItem> expected, IEnumerable<Com.IMementoItem> actual)
        {
            List<MementoItem> expectedItems = expected.ToList();
            List<Com.IMementoItem> actualItems = actual.ToList();
            // Comparing the name sequences first makes both lists the same length before the loop
            // indexes them in step.
            Assert.Equal(expectedItems.Select(i => i.Name), actualItems.Select(i => i.Name));
            for (int i = 0; i < expectedItems.Count; i++)
            {
                Assert.Equal((Com.enMementoItemUnit)expectedItems[i].Unit, actualItems[i].Unit);
                if (expectedItems[i].Unit == MementoItemUnit.None)
                {
                    // A section on the managed side must also be a section on the COM side, and
                    // the walk recurses into both at once.
                    AssertSameItems(((MementoItemSection)expectedItems[i].Value).Values, ((Com.IMementoSection)actualItems[i].Value).Items);
                }
                else
                {
                    Assert.Equal(expectedItems[i].Value, actualItems[i].Value);
                }
            }
        }
    }
}

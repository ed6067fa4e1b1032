// Stand-in for the Rendario.Common.Metadata library, which cannot be had here: plain data records
// with only the members that src/ sets and reads. A constructor keeps its arguments in read-only
// properties.

namespace Rendario.Common.Metadata.Interfaces.Quantified
{
    using System.Collections.Generic;

    /// <summary>
    /// The acquisition metadata, for reading.
    /// </summary>
    public interface IMetadataQuantified
    {
        CoreQuantified Core { get; }

        InstrumentQuantified Instrument { get; }

        AcquisitionQuantified Acquisition { get; }

        StageSettingsQuantified StageSettings { get; }

        OpticsQuantified Optics { get; }

        ScanSettingsQuantified ScanSettings { get; }

        VacuumPropertiesQuantified VacuumProperties { get; }

        BinaryResultQuantified BinaryResult { get; }

        IList<DetectorQuantified> Detectors { get; }

        IList<GisQuantified> GasInjectionSystems { get; }
    }
}

namespace Rendario.Common.Metadata
{
    using System;
    using System.Collections.Generic;
    using Rendario.Common.Metadata.Interfaces.Quantified;
    using Rendario.Common.Quantities;

    public enum BeamType
    {
        Unknown,
        Electron,
        Ion,
        Infrared,
        PlasmaFIB,
        ElectronLaser
    }

    public enum SourceType
    {
        Unknown,
        FieldEmissionGun,
        Thermionic,
        LiquidMetalIon,
        Plasma
    }

    public enum ObjectiveLensMode
    {
        Unknown,
        FieldFree,
        Immersion
    }

    public enum VacuumMode
    {
        Unknown,
        HighVacuum,
        LowVacuum,
        Environmental
    }

    public enum AcquisitionUnit
    {
        Pixels
    }

    public enum CompositionType
    {
        unknown
    }

    public enum NeedleState
    {
        Invalid
    }

    /// <summary>
    /// The acquisition metadata; the records that the memento helper sets start null.
    /// </summary>
    [Serializable]
    public class MetadataQuantified : IMetadataQuantified
    {
        public CoreQuantified Core { get; set; }

        public InstrumentQuantified Instrument { get; set; }

        public AcquisitionQuantified Acquisition { get; set; }

        public StageSettingsQuantified StageSettings { get; } = new StageSettingsQuantified();

        public OpticsQuantified Optics { get; } = new OpticsQuantified();

        public ScanSettingsQuantified ScanSettings { get; } = new ScanSettingsQuantified();

        public VacuumPropertiesQuantified VacuumProperties { get; } = new VacuumPropertiesQuantified();

        public BinaryResultQuantified BinaryResult { get; set; }

        public IList<DetectorQuantified> Detectors { get; } = new List<DetectorQuantified>();

        public IList<GisQuantified> GasInjectionSystems { get; } = new List<GisQuantified>();
    }

    [Serializable]
    public class CoreQuantified
    {
        public CoreQuantified(Guid id, string applicationName, string applicationVersion)
        {
            Id = id;
            ApplicationName = applicationName;
            ApplicationVersion = applicationVersion;
        }

        public Guid Id { get; }

        public string ApplicationName { get; }

        public string ApplicationVersion { get; }

        public string UserID { get; set; }
    }

    [Serializable]
    public class InstrumentQuantified
    {
        public InstrumentQuantified(string manufacturer, string description, string computerName)
        {
            Manufacturer = manufacturer;
            Description = description;
            ComputerName = computerName;
        }

        public string Manufacturer { get; }

        public string Description { get; }

        public string ComputerName { get; }

        public string AcquisitionServer { get; set; }

        public string AcquisitionServerVersion { get; set; }

        public string ControlSoftware { get; set; }

        public string ControlSoftwareVersion { get; set; }

        public string InstrumentClass { get; set; }

        public string InstrumentModel { get; set; }

        public string InstrumentID { get; set; }
    }

    [Serializable]
    public class AcquisitionQuantified
    {
        public AcquisitionQuantified(DateTime acquisitionDatetime)
        {
            AcquisitionDatetime = acquisitionDatetime;
        }

        public DateTime AcquisitionDatetime { get; set; }

        public BeamType BeamType { get; set; }

        public SourceType SourceType { get; set; }
    }

    [Serializable]
    public struct TiltQuantified
    {
        public TiltQuantified(Angle alpha, Angle beta)
        {
            Alpha = alpha;
            Beta = beta;
        }

        public Angle Alpha { get; }

        public Angle Beta { get; }
    }

    [Serializable]
    public class StagePositionQuantified
    {
        public StagePositionQuantified(Length x, Length y, Length z, Angle rotation, TiltQuantified? tilt)
        {
            X = x;
            Y = y;
            Z = z;
            Rotation = rotation;
            Tilt = tilt;
        }

        public Length X { get; }

        public Length Y { get; }

        public Length Z { get; }

        public Angle Rotation { get; }

        public TiltQuantified? Tilt { get; }
    }

    [Serializable]
    public class StageSettingsQuantified
    {
        public StagePositionQuantified StagePosition { get; set; }

        public Temperature HolderTemperature { get; set; }
    }

    [Serializable]
    public class ApertureQuantified
    {
        public ApertureQuantified(int number, string name, Length diameter, Point<Length>? position)
        {
            Number = number;
            Name = name;
            Diameter = diameter;
            Position = position;
        }

        public int Number { get; }

        public string Name { get; }

        public Length Diameter { get; }

        public Point<Length>? Position { get; }
    }

    [Serializable]
    public class OpticsQuantified
    {
        public System.Windows.Point? GunTiltRaw { get; set; }

        public Voltage AccelerationVoltage { get; set; }

        public Voltage DecelerationVoltage { get; set; }

        public Current EmissionCurrent { get; set; }

        public Current BeamCurrent { get; set; }

        public Point<Length>? FullScanFieldOfView { get; set; }

        public Length WorkingDistance { get; set; }

        public Length EucentricWorkingDistance { get; set; }

        public Point<Length>? BeamShift { get; set; }

        public bool SampleTiltCorrectionOn { get; set; }

        public Angle SamplePreTiltAngle { get; set; }

        public System.Windows.Point? StigmatorRaw { get; set; }

        public string OpticalMode { get; set; }

        public ObjectiveLensMode ObjectiveLensMode { get; set; }

        public bool CrossOverOn { get; set; }

        public IList<ApertureQuantified> Apertures { get; } = new List<ApertureQuantified>();
    }

    [Serializable]
    public class ScanSettingsQuantified
    {
        public Time DwellTime { get; set; }

        public System.Drawing.Size ScanSize { get; set; }

        public bool MainsLockOn { get; set; }

        public Time LineTime { get; set; }

        public int LineIntegrationCount { get; set; }

        public int LineInterlacing { get; set; }

        public Time FrameTime { get; set; }

        public Angle ScanRotation { get; set; }
    }

    [Serializable]
    public class VacuumPropertiesQuantified
    {
        public Pressure SamplePressure { get; set; }

        public VacuumMode VacuumMode { get; set; }

        public Pressure ProjectionChamberPressure { get; set; }
    }

    [Serializable]
    public class DetectorQuantified
    {
        public string DetectorName { get; set; }

        public string DetectorType { get; set; }
    }

    [Serializable]
    public class ScanningDetectorQuantified : DetectorQuantified
    {
        public string Signal { get; set; }

        public Magnitude Gain { get; set; }

        public Magnitude EnhancedGain { get; set; }

        public Voltage Offset { get; set; }

        public Voltage GridVoltage { get; set; }

        public Voltage SuctionTubeVoltage { get; set; }

        public Voltage FrontEndVoltage { get; set; }
    }

    [Serializable]
    public class GisQuantified
    {
        public GisQuantified(string portName, NeedleState needleState, string gasName)
        {
            PortName = portName;
            NeedleState = needleState;
            GasName = gasName;
        }

        public string PortName { get; }

        public NeedleState NeedleState { get; }

        public string GasName { get; }
    }

    [Serializable]
    public class BinaryResultQuantified
    {
        public BinaryResultQuantified(AcquisitionUnit unit, CompositionType composition, string name)
        {
            Unit = unit;
            Composition = composition;
            Name = name;
        }

        public AcquisitionUnit Unit { get; }

        public CompositionType Composition { get; }

        public string Name { get; }

        public string FilterType { get; set; }

        public int FilterFrameCount { get; set; }

        public double Gamma { get; set; }

        public Point<Quantity>? PixelSize { get; set; }
    }
}

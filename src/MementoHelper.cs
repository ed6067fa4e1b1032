using Point = System.Windows.Point;
using Size = System.Drawing.Size;

namespace Rendario.Imaging
{
    using System;
    using System.Collections.Generic;
    using Rendario.Common.Metadata;
    using Rendario.Common.Metadata.Interfaces;
    using Rendario.Common.Quantities;
    using Rendario.Common.Metadata.Interfaces.Quantified;
    using Com = Rendario.Imaging.gen;
    using Quantities = Rendario.Common.Quantities;

    /// <summary>
    /// The memento helper.
    /// </summary>
    /// <remarks>Handles conversions between C# and COM based memento systems.</remarks>
    [Serializable]
    internal class MementoHelper
    {
        /// <summary>
        /// Handle to the scanning detector metadata object of the conversion running on this thread.
        /// </summary>
        [ThreadStatic]
        private static ScanningDetectorQuantified scanningDetector;

        /// <summary>
        /// Create memento with corresponding metadata from COM memento.
        /// </summary>
        /// <param name="comCollection">
        /// The com memento collection.
        /// </param>
        /// <param name="memento">
        /// The memento.
        /// </param>
        /// <returns>
        /// Metadata updated with values in the incoming memento collection.
        /// </returns>
        public static IMetadataQuantified CreateMementoFromCom(Com.IMemento comCollection, out Memento memento)
        {
            // Determine the active beam:
            Com.IMementoItem activeBeam = comCollection.Find("View.ActiveBeam");
            // The value is matched exactly and case-sensitively against the five names below. Any
            // other text, including a value with different casing or spaces, leaves the beam type
            // Unknown, and then every beam section is dropped.
            string strBeamType = activeBeam.Value.ToString();
            BeamType beamType = BeamType.Unknown;
            switch (strBeamType)
            {
                case "Electron":
                    beamType = BeamType.Electron;
                    break;
                case "Ion":
                    beamType = BeamType.Ion;
                    break;
                case "Infrared":
                    beamType = BeamType.Infrared;
                    break;
                case "PlasmaFIB":
                    beamType = BeamType.PlasmaFIB;
                    break;
                case "ElectronLaser":
                    beamType = BeamType.ElectronLaser;
                    break;
            }

            // The list holds lowercased section names and is compared against item.Name.ToLower()
            // in the loop below. For example, for Ion the list is ebeam, obeam, irbeam and pbeam,
            // so of the beam sections only IBeam survives.
            List<string> ignoredBeams = GetIgnoredBeams(beamType);

            var metadata = new MetadataQuantified();
            // The detector is thread-static and is replaced here before any section is walked, so
            // values from an earlier conversion on this thread cannot carry over. The helper
            // writes detector keys into it, and it is appended to metadata.Detectors only after
            // the walk.
            scanningDetector = new ScanningDetectorQuantified();
            // A fresh Guid is generated on every call, so two conversions of the same COM memento
            // yield different Core identifiers; UserID is filled later from View.UserName if that
            // key exists.
            metadata.Core = new CoreQuantified(Guid.NewGuid(), "xT", "0");
            metadata.Instrument = new InstrumentQuantified("RENDARIO Company", string.Empty, Environment.MachineName);
            // DateTime.Now is only a default; a View.Date item later overwrites it with the time
            // stored in the memento.
            metadata.Acquisition = new AcquisitionQuantified(DateTime.Now);
            // All five coordinates start as NaN and the tilt is non-null on purpose. The position
            // cases in the helper rebuild this object from its current members and read
            // Tilt.Value, so without this seed every stage key would throw and be skipped by the
            // helper's catch.
            metadata.StageSettings.StagePosition = new StagePositionQuantified(
                new Length(double.NaN),
                new Length(double.NaN),
                new Length(double.NaN),
                new Angle(double.NaN),
                new TiltQuantified(
                    new Angle(double.NaN),
                    new Angle(double.NaN)));
            // BinaryResult must exist before the walk because the helper assigns FilterType,
            // FilterFrameCount, PixelSize and Gamma on it directly.
            metadata.BinaryResult = new BinaryResultQuantified(AcquisitionUnit.Pixels, CompositionType.unknown, string.Empty);

            // The managed tree is built alongside the metadata: every surviving item, recognized
            // or not, is copied into it.
            var mementoCollection = new MementoItemCollection();

            // Only top-level entries are filtered by beam name; nested items are never compared
            // with the ignore list.
            foreach (Com.IMementoItem item in comCollection.Items)
            {
                // Lowercasing makes the beam filter case-insensitive, so EBeam, ebeam and EBEAM
                // all match the entry ebeam.
                string itemName = item.Name.ToLower();
                if (!ignoredBeams.Contains(itemName))
                {
                    // Check to see if the subsection item should really be a section:
                    if (item.Unit == Com.enMementoItemUnit.MEMENTO_UNIT_none)
                    {
                        // A unitless entry is treated as a section and its value is cast to
                        // IMementoSection. This top-level loop has no try block, so an exception
                        // here propagates to the caller, unlike failures inside sections.
                        MementoItemSection coll = new MementoItemSection();
                        mementoCollection.AddSection(item.Name, CreateDotNetMementoCollection(coll, metadata, (Com.IMementoSection)item.Value));
                    }
                    else
                    {
                        // The COM unit is converted to MementoItemUnit by assignment. Top-level
                        // leaf items bypass the metadata helper, so they are copied but never
                        // mapped to metadata fields.
                        MementoItemUnit mementoItemUnit = item.Unit;
                        mementoCollection.AddItem(item.Name, mementoItemUnit, item.Value);
                    }
                }
            }
            // The copied tree reaches the caller through the out parameter, while the metadata is
            // the return value.
            memento = new Memento(mementoCollection);

            // Keeps the COM memento reachable until every item above has been read, so the runtime
            // cannot release its wrapper while the walk still uses objects obtained from it.
            GC.KeepAlive(comCollection);

            ((List<DetectorQuantified>)metadata.Detectors).Add(scanningDetector);

            // Detectors now holds the thread-static detector appended just above, whose fields
            // stay at their defaults when no detector keys were found.
            return metadata;
        }

        /// <summary>
        /// Determines what sections need to be ignored supporting non-interleaved beam types.
        /// </summary>
        /// <param name="beamType">
        /// Which beam is being handled.
        /// </param>
        /// <returns>
        /// A list of sections that need to be ignored.
        /// </returns>
        private static List<string> GetIgnoredBeams(BeamType beamType)
        {
            // Each named beam type keeps its own section and drops the other four. For example,
            // Electron keeps ebeam and drops ibeam, obeam, irbeam and pbeam. A new list is built
            // on every call, so the caller owns it.
            if (beamType == BeamType.Electron)
            {
                var ignoredBeams = new List<string>();
                ignoredBeams.Add("ibeam");
                ignoredBeams.Add("obeam");
                ignoredBeams.Add("irbeam");
                ignoredBeams.Add("pbeam");

                return ignoredBeams;
            }
            if (beamType == BeamType.Ion)
            {
                var ignoredBeams = new List<string>();
                ignoredBeams.Add("ebeam");
                ignoredBeams.Add("obeam");
                ignoredBeams.Add("irbeam");
                ignoredBeams.Add("pbeam");

                return ignoredBeams;
            }
            // Infrared keeps irbeam, whose width, height, working distance, position and
            // resolution keys the helper maps alongside the ebeam and ibeam ones.
            if (beamType == BeamType.Infrared)
            {
                var ignoredBeams = new List<string>();
                ignoredBeams.Add("ebeam");
                ignoredBeams.Add("ibeam");
                ignoredBeams.Add("obeam");
                ignoredBeams.Add("pbeam");

                return ignoredBeams;
            }
            // PlasmaFIB keeps obeam and ElectronLaser keeps pbeam. No case in the helper names
            // either section, so their items are copied into the memento but set no metadata.
            if (beamType == BeamType.PlasmaFIB)
            {
                var ignoredBeams = new List<string>();
                ignoredBeams.Add("ebeam");
                ignoredBeams.Add("ibeam");
                ignoredBeams.Add("irbeam");
                ignoredBeams.Add("pbeam");

                return ignoredBeams;
            }
            if (beamType == BeamType.ElectronLaser)
            {
                var ignoredBeams = new List<string>();
                ignoredBeams.Add("ebeam");
                ignoredBeams.Add("ibeam");
                ignoredBeams.Add("obeam");
                ignoredBeams.Add("irbeam");

                return ignoredBeams;
            }
            // Unknown drops all five beam sections, so only non-beam sections reach the memento
            // and the metadata.
            if (beamType == BeamType.Unknown)
            {
                var ignoredBeams = new List<string>();
                ignoredBeams.Add("ebeam");
                ignoredBeams.Add("ibeam");
                ignoredBeams.Add("obeam");
                ignoredBeams.Add("irbeam");
                ignoredBeams.Add("pbeam");

                return ignoredBeams;
            }

            // Reached only for a BeamType value that none of the branches above names; then
            // nothing is ignored and every beam section is kept.
            return new List<string>();
        }

        /// <summary>
        /// Create the memento item collection.
        /// </summary>
        /// <param name="coll">
        /// The memento collection.
        /// </param>
        /// <param name="metadata">
        /// IMetadataQuantified memento object to update.
        /// </param>
        /// <param name="mementoItems">
        /// The memento items.
        /// </param>
        /// <returns>
        /// The updated memento collection.
        /// </returns>
        private static MementoItemSection CreateDotNetMementoCollection(
            MementoItemSection coll,
            MetadataQuantified metadata,
            Com.IMementoSection mementoItems)
        {
            // The outer try covers failures while enumerating mementoItems.Items itself. The
            // section built so far is still returned, so a partly read section is kept instead of
            // lost.
            try
            {
                // Sections recurse with the same metadata object, so keys at any depth feed the
                // one record.
                foreach (Com.IMementoItem mementoItem in mementoItems.Items)
                {
                    try
                    {
                        // Items whose Valid is false are skipped entirely: they are neither copied
                        // nor mapped.
                        if (mementoItem.Valid)
                        {
                            // This is the same rule as at top level: no unit means the value is a
                            // nested section.
                            if (mementoItem.Unit == Com.enMementoItemUnit.MEMENTO_UNIT_none)
                            {
                                var subColl = new MementoItemSection();
                                // The child is filled by its own recursive call, which has its own
                                // catches, before being added to coll. A failure partway through a
                                // child therefore keeps the items the child read before it.
                                coll.AddSection(mementoItem.Name, CreateDotNetMementoCollection(subColl, metadata, (Com.IMementoSection)mementoItem.Value));
                            }
                            else
                            {
                                // Leaf items go to the helper, which copies the item and then maps
                                // it to metadata.
                                CreateDotNetMementoCollectionHelper(coll, metadata, mementoItem);
                            }
                        }
                    }
                    catch (Exception)
                    {
                        // note that we need to continue here; if we ceize up we may not get to the EBeam or Display setting keys below,
                        // which we need for dataset identification.
                    }
                }
            }
            catch (Exception)
            {
            }

            return coll;
        }

        /// <summary>
        /// The create .net memento collection helper.
        /// </summary>
        /// <param name="coll">
        /// Memento item collection.
        /// </param>
        /// <param name="metadata">
        /// IMetadataQuantified memento object to update.
        /// </param>
        /// <param name="mItem">
        /// The memento item.
        /// </param>
        /// <remarks>This method does not throw exceptions.</remarks>
        private static void CreateDotNetMementoCollectionHelper(MementoItemSection coll, MetadataQuantified metadata, Com.IMementoItem mItem)
        {
            try
            {
                // The item is copied before any mapping, so a value that later fails a cast below
                // is still present in the memento.
                MementoItemUnit mementoItemUnit = mItem.Unit;
                coll.AddItem(mItem.Name, mementoItemUnit, mItem.Value);

                // Paths are lowercased so the switch is case-insensitive. GetMementoPath joins the
                // parent chain, so an item X in section SourceTilt under EBeam becomes
                // ebeam.sourcetilt.x.
                string path = GetMementoPath(mItem).ToLower();

                // Unboxing casts such as (double) and (bool) need the value boxed as exactly that
                // type. A boxed int under a (double) cast throws InvalidCastException, the catch
                // below swallows it, and the field keeps its previous value. Paths not listed fall
                // through with no metadata change.
                switch (path)
                {
                    case "view.username":
                        metadata.Core.UserID = (string)mItem.Value;
                        break;
                    case "system.acquisitionsoftware":
                        metadata.Instrument.AcquisitionServer = (string)mItem.Value;
                        break;
                    case "system.acquisitionsoftwareversion":
                        metadata.Instrument.AcquisitionServerVersion = (string)mItem.Value;
                        break;
                    case "system.instrumentserver":
                        metadata.Instrument.ControlSoftware = (string)mItem.Value;
                        break;
                    case "system.instrumentserverversion":
                        metadata.Instrument.ControlSoftwareVersion = (string)mItem.Value;
                        break;
                    case "system.type":
                        metadata.Instrument.InstrumentClass = (string)mItem.Value;
                        break;
                    case "system.systemtype":
                        metadata.Instrument.InstrumentModel = (string)mItem.Value;
                        break;
                    case "system.dnumber":
                        metadata.Instrument.InstrumentID = (string)mItem.Value;
                        break;
                    case "view.date":
                        // The cast needs a boxed DateTime; any other type fails and leaves the
                        // DateTime.Now default in place.
                        metadata.Acquisition.AcquisitionDatetime = (DateTime)mItem.Value;
                        break;
                    case "view.activebeam":
                        // Spaces are removed before the case-sensitive name check, so "Plasma FIB"
                        // becomes PlasmaFIB. IsDefined guards Enum.Parse, so an unmatched name
                        // leaves BeamType unset instead of throwing.
                        if (Enum.IsDefined(typeof(Rendario.Common.Metadata.BeamType), ((string)mItem.Value).Replace(" ", string.Empty)))
                        {
                            metadata.Acquisition.BeamType = (Rendario.Common.Metadata.BeamType)Enum.Parse(typeof(Rendario.Common.Metadata.BeamType), ((string)mItem.Value).Replace(" ", string.Empty));
                        }

                        break;
                    // EBeam and IBeam keys share each target. After the beam filter, at most one
                    // of those two sections remains for any of the five named beam types.
                    case "ebeam.source":
                    case "ibeam.source":
                        if (Enum.IsDefined(typeof(Rendario.Common.Metadata.SourceType), ((string)mItem.Value).Replace(" ", string.Empty)))
                        {
                            metadata.Acquisition.SourceType = (Rendario.Common.Metadata.SourceType)Enum.Parse(typeof(Rendario.Common.Metadata.SourceType), ((string)mItem.Value).Replace(" ", string.Empty));
                        }

                        break;
                    // X and Y arrive as separate items in either order. The first creates the
                    // point with NaN for the missing axis, and the second keeps the stored axis.
                    // For example, x 0.5 then y 0.2 gives (0.5, NaN), then (0.5, 0.2).
                    case "ebeam.sourcetilt.x":
                    case "ibeam.sourcetilt.x":
                        metadata.Optics.GunTiltRaw = metadata.Optics.GunTiltRaw == null
                                                                  ? new Point((double)mItem.Value, double.NaN)
                                                                  : new Point((double)mItem.Value, metadata.Optics.GunTiltRaw.Value.Y);
                        break;
                    case "ebeam.sourcetilt.y":
                    case "ibeam.sourcetilt.y":
                        metadata.Optics.GunTiltRaw = metadata.Optics.GunTiltRaw == null
                                                                  ? new Point(double.NaN, (double)mItem.Value)
                                                                  : new Point(metadata.Optics.GunTiltRaw.Value.X, (double)mItem.Value);
                        break;
                    case "ebeam.highvoltage":
                    case "ibeam.highvoltage":
                        metadata.Optics.AccelerationVoltage = new Voltage((double)mItem.Value);
                        break;
                    case "ebeam.beamdeceleration.stagebias":
                    case "ibeam.beamdeceleration.stagebias":
                        metadata.Optics.DecelerationVoltage = new Voltage((double)mItem.Value);
                        break;
                    case "ebeam.emissioncurrent":
                    case "ibeam.emissioncurrent":
                        metadata.Optics.EmissionCurrent = new Current((double)mItem.Value);
                        break;
                    case "ebeam.current":
                    case "ibeam.current":
                        metadata.Optics.BeamCurrent = new Current((double)mItem.Value);
                        break;
                    case "ebeam.scanfield.width":
                    case "ibeam.scanfield.width":
                    case "irbeam.scanfield.width":
                        // This uses the same pairing as the gun tilt but with Length values;
                        // irbeam also feeds this field, so an infrared acquisition sets the field
                        // of view too.
                        metadata.Optics.FullScanFieldOfView = metadata.Optics.FullScanFieldOfView == null
                                                                       ? new Quantities.Point<Length>(
                                                                             new Length((double)mItem.Value),
                                                                             new Length(double.NaN))
                                                                       : new Quantities.Point<Length>(
                                                                             new Length((double)mItem.Value),
                                                                             metadata.Optics.FullScanFieldOfView.Value.Y);
                        break;
                    case "ebeam.scanfield.height":
                    case "ibeam.scanfield.height":
                    case "irbeam.scanfield.height":
                        metadata.Optics.FullScanFieldOfView = metadata.Optics.FullScanFieldOfView == null
                                                                       ? new Quantities.Point<Length>(
                                                                             new Length(double.NaN),
                                                                             new Length((double)mItem.Value))
                                                                       : new Quantities.Point<Length>(
                                                                             metadata.Optics.FullScanFieldOfView.Value.X,
                                                                             new Length((double)mItem.Value));
                        break;
                    case "ebeam.workingdistance":
                    case "ibeam.workingdistance":
                    case "irbeam.workingdistance":
                        metadata.Optics.WorkingDistance = new Quantities.Length((double)mItem.Value);
                        break;
                    case "ebeam.eucworkingdistance":
                    case "ibeam.eucworkingdistance":
                        metadata.Optics.EucentricWorkingDistance = new Quantities.Length((double)mItem.Value);
                        break;
                    case "ebeam.shift.x":
                    case "ibeam.shift.x":
                        metadata.Optics.BeamShift = metadata.Optics.BeamShift == null
                                                             ? new Quantities.Point<Length>(
                                                                   new Length((double)mItem.Value),
                                                                   new Length(double.NaN))
                                                             : new Quantities.Point<Length>(
                                                                   new Length((double)mItem.Value),
                                                                   metadata.Optics.BeamShift.Value.Y);
                        break;
                    case "ebeam.shift.y":
                    case "ibeam.shift.y":
                        metadata.Optics.BeamShift = metadata.Optics.BeamShift == null
                                                             ? new Quantities.Point<Length>(
                                                                   new Length(double.NaN),
                                                                   new Length((double)mItem.Value))
                                                             : new Quantities.Point<Length>(
                                                                   metadata.Optics.BeamShift.Value.X,
                                                                   new Length((double)mItem.Value));
                        break;
                    // Tilt correction keys exist only for ebeam; an IBeam section sets neither of
                    // these two fields.
                    case "ebeam.tiltcorrection":
                        metadata.Optics.SampleTiltCorrectionOn = (bool)mItem.Value;
                        break;
                    case "ebeam.tiltcorrectionangle":
                        metadata.Optics.SamplePreTiltAngle = new Angle((double)mItem.Value);
                        break;
                    case "ebeam.stigmator.x":
                    case "ibeam.stigmator.x":
                        metadata.Optics.StigmatorRaw = metadata.Optics.StigmatorRaw == null
                                                                  ? new Point((double)mItem.Value, double.NaN)
                                                                  : new Point((double)mItem.Value, metadata.Optics.StigmatorRaw.Value.Y);
                        break;
                    case "ebeam.stigmator.y":
                    case "ibeam.stigmator.y":
                        metadata.Optics.StigmatorRaw = metadata.Optics.StigmatorRaw == null
                                                                  ? new Point(double.NaN, (double)mItem.Value)
                                                                  : new Point(metadata.Optics.StigmatorRaw.Value.X, (double)mItem.Value);
                        break;
                    case "ebeam.semopticalmode":
                    case "ibeam.semopticalmode":
                        metadata.Optics.OpticalMode = (string)mItem.Value;
                        break;
                    case "ebeam.lensmode":
                        // Unlike the beam and source cases, the raw value goes to IsDefined
                        // without removing spaces. A string must match a member name exactly, and
                        // a value of an unsupported type makes IsDefined throw, which the catch
                        // swallows.
                        if (Enum.IsDefined(typeof(Rendario.Common.Metadata.ObjectiveLensMode), mItem.Value))
                        {
                            metadata.Optics.ObjectiveLensMode = (Rendario.Common.Metadata.ObjectiveLensMode)Enum.Parse(typeof(Rendario.Common.Metadata.ObjectiveLensMode), (string)mItem.Value);
                        }

                        break;
                    case "ebeam.crossover":
                        metadata.Optics.CrossOverOn = (bool)mItem.Value;
                        break;
                    // Each diameter item appends a new aperture with the constant 1 as first
                    // argument and only the diameter set. Repeated keys therefore add repeated
                    // entries instead of replacing one.
                    case "ebeam.aperture.diameter":
                    case "ibeam.aperture.diameter":
                        ((List<ApertureQuantified>)metadata.Optics.Apertures).Add(
                            new ApertureQuantified(
                                1,
                                null,
                                new Length((double) mItem.Value),
                                null));
                        break;
                    case "ebeam.position.x":
                    case "ibeam.position.x":
                    case "irbeam.position.x":
                        // StagePosition is rebuilt whole with one member replaced. The other
                        // members and Tilt.Value come from the current object, which starts as the
                        // NaN seed, so position keys may arrive in any order.
                        metadata.StageSettings.StagePosition = new StagePositionQuantified(
                            new Length((double)mItem.Value),
                            metadata.StageSettings.StagePosition.Y,
                            metadata.StageSettings.StagePosition.Z,
                            metadata.StageSettings.StagePosition.Rotation,
                            metadata.StageSettings.StagePosition.Tilt.Value);
                        break;
                    case "ebeam.position.y":
                    case "ibeam.position.y":
                    case "irbeam.position.y":
                        metadata.StageSettings.StagePosition = new StagePositionQuantified(
                            metadata.StageSettings.StagePosition.X,
                            new Length((double)mItem.Value),
                            metadata.StageSettings.StagePosition.Z,
                            metadata.StageSettings.StagePosition.Rotation,
                            metadata.StageSettings.StagePosition.Tilt.Value);
                        break;
                    case "ebeam.position.z":
                    case "ibeam.position.z":
                    case "irbeam.position.z":
                        metadata.StageSettings.StagePosition = new StagePositionQuantified(
                            metadata.StageSettings.StagePosition.X,
                            metadata.StageSettings.StagePosition.Y,
                            new Length((double)mItem.Value),
                            metadata.StageSettings.StagePosition.Rotation,
                            metadata.StageSettings.StagePosition.Tilt.Value);
                        break;
                    case "ebeam.position.rotation":
                    case "ibeam.position.rotation":
                    case "irbeam.position.rotation":
                        metadata.StageSettings.StagePosition = new StagePositionQuantified(
                            metadata.StageSettings.StagePosition.X,
                            metadata.StageSettings.StagePosition.Y,
                            metadata.StageSettings.StagePosition.Z,
                            new Angle((double)mItem.Value),
                            metadata.StageSettings.StagePosition.Tilt.Value);
                        break;
                    case "ebeam.position.tilt":
                    case "ibeam.position.tilt":
                    case "irbeam.position.tilt":
                        // Tilt changes only Alpha and keeps Beta, and betatilt does the reverse,
                        // so both keys combine into one TiltQuantified.
                        metadata.StageSettings.StagePosition = new StagePositionQuantified(
                            metadata.StageSettings.StagePosition.X,
                            metadata.StageSettings.StagePosition.Y,
                            metadata.StageSettings.StagePosition.Z,
                            metadata.StageSettings.StagePosition.Rotation,
                            new TiltQuantified(
                                new Angle((double)mItem.Value),
                                metadata.StageSettings.StagePosition.Tilt.Value.Beta));
                        break;
                    case "ebeam.position.betatilt":
                    case "ibeam.position.betatilt":
                    case "irbeam.position.betatilt":
                        metadata.StageSettings.StagePosition = new StagePositionQuantified(
                            metadata.StageSettings.StagePosition.X,
                            metadata.StageSettings.StagePosition.Y,
                            metadata.StageSettings.StagePosition.Z,
                            metadata.StageSettings.StagePosition.Rotation,
                            new TiltQuantified(
                                metadata.StageSettings.StagePosition.Tilt.Value.Alpha,
                                new Angle((double)mItem.Value)));
                        break;
                    case "specimen.temperature":
                        metadata.StageSettings.HolderTemperature = new Temperature((double)mItem.Value);
                        break;
                    case "ebeam.dwelltime":
                    case "ibeam.dwelltime":
                        metadata.ScanSettings.DwellTime = new Time((double)mItem.Value);
                        break;
                    case "ebeam.resolution.x":
                    case "ibeam.resolution.x":
                    case "irbeam.resolution.x":
                        // Convert.ToInt32 accepts any convertible value and rounds a double to the
                        // nearest integer with ties to even, so 1023.5 becomes 1024. Outside the
                        // Int32 range it throws OverflowException, which is swallowed below. The
                        // other dimension keeps its current value.
                        metadata.ScanSettings.ScanSize = new Size(
                            Convert.ToInt32(mItem.Value),
                            metadata.ScanSettings.ScanSize.Height);
                        break;
                    case "ebeam.resolution.y":
                    case "ibeam.resolution.y":
                    case "irbeam.resolution.y":
                        metadata.ScanSettings.ScanSize = new Size(
                            metadata.ScanSettings.ScanSize.Width,
                            Convert.ToInt32(mItem.Value));
                        break;
                    case "ebeam.mainslock":
                    case "ibeam.mainslock":
                        metadata.ScanSettings.MainsLockOn = (bool)mItem.Value;
                        break;
                    case "ebeam.linetime":
                    case "ibeam.linetime":
                        metadata.ScanSettings.LineTime = new Time((double)mItem.Value);
                        break;
                    case "ebeam.lineintegration":
                    case "ibeam.lineintegration":
                        // (int) is an unboxing cast, so the value must be boxed as an int; a short
                        // or double throws and leaves the count unchanged. The same holds for
                        // interlacing below.
                        metadata.ScanSettings.LineIntegrationCount = (int) mItem.Value;
                        break;
                    case "ebeam.scaninterlacing":
                    case "ibeam.scaninterlacing":
                        metadata.ScanSettings.LineInterlacing = (int) mItem.Value;
                        break;
                    case "ebeam.frametime":
                    case "ibeam.frametime":
                        metadata.ScanSettings.FrameTime = new Time((double)mItem.Value);
                        break;
                    case "ebeam.scanrotation":
                    case "ibeam.scanrotation":
                        metadata.ScanSettings.ScanRotation = new Angle((double)mItem.Value);
                        break;
                    case "chamber.pressure":
                        metadata.VacuumProperties.SamplePressure = new Pressure((double)mItem.Value);
                        break;
                    case "chamber.mode":
                        // This is the same unstripped check as the lens mode: VacuumMode is set
                        // only when the value names a defined member exactly.
                        if (Enum.IsDefined(typeof(Rendario.Common.Metadata.VacuumMode), mItem.Value))
                        {
                            metadata.VacuumProperties.VacuumMode = (Rendario.Common.Metadata.VacuumMode)Enum.Parse(typeof(Rendario.Common.Metadata.VacuumMode), (string)mItem.Value);
                        }

                        break;
                    case "vacuum.chpressure":
                        metadata.VacuumProperties.ProjectionChamberPressure = new Pressure((double)mItem.Value);
                        break;
                    // Detector keys go to the thread-static detector, not to metadata directly,
                    // and the name fills both DetectorName and DetectorType. GetMementoPath
                    // collapses any subsection under Detectors, so Detectors.Name matches at
                    // whatever depth the item sits.
                    case "view.detector":
                    case "detectors.name":
                        scanningDetector.DetectorName = (string)mItem.Value;
                        scanningDetector.DetectorType = (string)mItem.Value;
                        break;
                    case "view.detectormode":
                    case "detectors.mode":
                        scanningDetector.Signal = (string)mItem.Value;
                        break;
                    // Contrast and Gain, and below them Brightness and Offset, are alternative
                    // keys for the same field; when both appear, the later item wins.
                    case "detectors.contrast":
                    case "detectors.gain":
                        scanningDetector.Gain = new Magnitude((double)mItem.Value);
                        break;
                    case "detectors.brightness":
                    case "detectors.offset":
                        scanningDetector.Offset = new Voltage((double)mItem.Value);
                        break;
                    case "detectors.enhancedcontrast":
                        scanningDetector.EnhancedGain = new Magnitude((double)mItem.Value);
                        break;
                    case "detectors.gridvoltage":
                        scanningDetector.GridVoltage = new Voltage((double)mItem.Value);
                        break;
                    case "detectors.suctiontubevoltage":
                        scanningDetector.SuctionTubeVoltage = new Voltage((double)mItem.Value);
                        break;
                    case "detectors.frontendvoltage":
                        scanningDetector.FrontEndVoltage = new Voltage((double)mItem.Value);
                        break;
                    // The entry name is the parent section's name in its original casing, so a
                    // Port item in section Port3 under GIS yields an entry named Port3.
                    // NeedleState is set to Invalid for every entry.
                    case "gis.port1.port":
                    case "gis.port2.port":
                    case "gis.port3.port":
                    case "gis.port4.port":
                    case "gis.port5.port":
                    case "gis.port6.port":
                        ((List<GisQuantified>)metadata.GasInjectionSystems).Add(
                            new GisQuantified(mItem.Parent.Name, NeedleState.Invalid, (string)mItem.Value));
                        break;
                    case "view.filtertype":
                        metadata.BinaryResult.FilterType = (string)mItem.Value;
                        break;
                    case "view.filtercount":
                        // Convert.ToInt32 is used here too, so the count may be stored as any
                        // numeric type or as a numeric string.
                        metadata.BinaryResult.FilterFrameCount = Convert.ToInt32(mItem.Value);
                        break;
                    case "ebeam.pixelsize.width":
                    case "ibeam.pixelsize.width":
                        // PixelSize is typed as a Point of Quantity, but both axes are filled with
                        // Length values, using the same NaN pairing as the beam shift.
                        metadata.BinaryResult.PixelSize = metadata.BinaryResult.PixelSize == null
                                                              ? new Quantities.Point<Quantity>(
                                                                  new Length((double)mItem.Value),
                                                                  new Length(double.NaN))
                                                              : new Quantities.Point<Quantity>(
                                                                  new Length((double)mItem.Value),
                                                                  metadata.BinaryResult.PixelSize.Value.Y);
                        break;
                    case "ebeam.pixelsize.height":
                    case "ibeam.pixelsize.height":
                        metadata.BinaryResult.PixelSize = metadata.BinaryResult.PixelSize == null
                                                              ? new Quantities.Point<Quantity>(
                                                                  new Length(double.NaN),
                                                                  new Length((double)mItem.Value))
                                                              : new Quantities.Point<Quantity>(
                                                                  metadata.BinaryResult.PixelSize.Value.X,
                                                                  new Length((double)mItem.Value));
                        break;
                    case "view.lut.gamma":
                        metadata.BinaryResult.Gamma = Convert.ToDouble(mItem.Value);
                        break;
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// The function that finds an section.
        /// </summary>
        /// <param name="mItem">
        /// The item in the section to find.
        /// </param>
        /// <returns>
        /// Title of the memento item path.
        /// </returns>
        private static string GetMementoPath(Com.IMementoItem mItem)
        {
            // Walks from the item up through each parent and prepends each name with a dot, so
            // Contrast in section A under Detectors gives Detectors.A.Contrast. The loop ends at
            // the root, whose Parent is null.
            Com.IMementoItem currentItem = mItem.Parent;
            string completePath = mItem.Name;
            while (currentItem != null)
            {
                completePath = currentItem.Name + "." + completePath;
                currentItem = currentItem.Parent;
            }

            // handle exception in detectors case:
            if (completePath.StartsWith("Detectors", StringComparison.Ordinal))
            {
                // The check is ordinal and case-sensitive, and it matches any root name that
                // begins with Detectors. Every deeper level is dropped, giving Detectors.Contrast
                // for the example above, which is the form the detectors cases in the helper
                // expect.
                completePath = "Detectors." + mItem.Name;
            }

            return completePath;
        }

        /// <summary>
        /// The retrieve com memento.
        /// </summary>
        /// <param name="memento">
        /// The memento.
        /// </param>
        /// <returns>
        /// The COM memento object.
        /// </returns>
        public static Com.IMemento GetComMemento(Memento memento)
        {
            // Mirrors the inward copy: MementoItemUnit.None marks a section whose value must be a
            // MementoItemSection, and anything else is a leaf.
            var items = new Com.MementoItemCollectionClass();
            foreach (MementoItem mementoItem in memento.Items.Values)
            {
                if (mementoItem.Unit == MementoItemUnit.None)
                {
                    var subColl = new Com.MementoItemCollectionClass();
                    items.AddSection(mementoItem.Name, CreateMementoCollectionForCom(subColl, (MementoItemSection)mementoItem.Value));
                }
                else
                {
                    // The unit converts by assignment to the COM enum, the reverse of the
                    // conversion used in CreateMementoFromCom.
                    Com.enMementoItemUnit unit = mementoItem.Unit;
                    items.AddItem(mementoItem.Name, unit, mementoItem.Value);
                }
            }

            // The factory wraps the filled collection in the IMemento returned to the caller.
            // Nothing here filters by beam, so every section of the managed memento goes back out.
            var factory = new Com.MementoFactoryClass();
            return factory.CreateMemento(items);
        }

        /// <summary>
        /// The create memento collection for com.
        /// </summary>
        /// <param name="coll">
        /// The memento collection.
        /// </param>
        /// <param name="mementoItems">
        /// The memento items.
        /// </param>
        /// <returns>
        /// The <see cref="Com.MementoItemCollection"/>.
        /// </returns>
        private static Com.MementoItemCollection CreateMementoCollectionForCom(Com.MementoItemCollection coll, MementoItemSection mementoItems)
        {
            // Recurses through nested sections with no Valid check and no exception handling, so a
            // failing cast or add propagates to the caller of GetComMemento.
            foreach (MementoItem mItem in mementoItems.Values)
            {
                if (mItem.Unit == MementoItemUnit.None)
                {
                    var subColl = new Com.MementoItemCollectionClass();
                    coll.AddSection(mItem.Name, CreateMementoCollectionForCom(subColl, (MementoItemSection)mItem.Value));
                }
                else
                {
                    Com.enMementoItemUnit unit = mItem.Unit;
                    coll.AddItem(mItem.Name, unit, mItem.Value);
                }
            }

            // Returns the same coll it was given, now filled, so the caller can pass the result
            // straight to AddSection.
            return coll;
        }
    }
}

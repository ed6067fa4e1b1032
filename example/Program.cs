/*
 * Builds a small nested memento by hand, converts it to quantified metadata and prints five values
 * read back from it. Each section is filled first and then added to its parent: Position and
 * Resolution go under EBeam, and View, EBeam and IBeam go into the top-level collection that the
 * Memento wraps. Each unit is given as the COM enum, which converts implicitly to MementoItemUnit.
 */
namespace Rendario.Imaging.Example
{
    using System;
    using Rendario.Common.Metadata.Interfaces.Quantified;
    using Com = Rendario.Imaging.gen;

    /// <summary>
    /// Converts a small electron-beam memento into metadata and prints a few of its values.
    /// </summary>
    internal static class Program
    {
        private static void Main()
        {
            var view = new MementoItemSection();
            // ActiveBeam names the beam whose section is read, and the tests expect "Electron" to
            // select EBeam.
            view.AddItem("ActiveBeam", Com.enMementoItemUnit.MEMENTO_UNIT_unitless, "Electron");

            var position = new MementoItemSection();
            position.AddItem("X", Com.enMementoItemUnit.MEMENTO_UNIT_meter, 0.0012);
            position.AddItem("Y", Com.enMementoItemUnit.MEMENTO_UNIT_meter, -0.0003);

            var eBeam = new MementoItemSection();
            eBeam.AddItem("HighVoltage", Com.enMementoItemUnit.MEMENTO_UNIT_volt, 5000.0);
            eBeam.AddItem("WorkingDistance", Com.enMementoItemUnit.MEMENTO_UNIT_meter, 0.004);
            eBeam.AddSection("Position", position);

            var resolution = new MementoItemSection();
            // The tests expect these two unitless ints to become ScanSize, which prints here as
            // 1536 x 1024.
            resolution.AddItem("X", Com.enMementoItemUnit.MEMENTO_UNIT_unitless, 1536);
            resolution.AddItem("Y", Com.enMementoItemUnit.MEMENTO_UNIT_unitless, 1024);
            eBeam.AddSection("Resolution", resolution);

            var iBeam = new MementoItemSection();
            // IBeam's 30000 V differs from EBeam's 5000 V, so the printed voltage shows which
            // section was read.
            iBeam.AddItem("HighVoltage", Com.enMementoItemUnit.MEMENTO_UNIT_volt, 30000.0);

            var items = new MementoItemCollection();
            items.AddSection("View", view);
            items.AddSection("EBeam", eBeam);
            items.AddSection("IBeam", iBeam);

            IMetadataQuantified metadata = Memento.ConvertToMetadata(new Memento(items));

            Console.WriteLine("Beam:                 " + metadata.Acquisition.BeamType);
            Console.WriteLine("Acceleration voltage: " + metadata.Optics.AccelerationVoltage.Value + " V");
            Console.WriteLine("Working distance:     " + metadata.Optics.WorkingDistance.Value + " m");
            Console.WriteLine("Stage X:              " + metadata.StageSettings.StagePosition.X.Value + " m");
            Console.WriteLine("Scan size:            " + metadata.ScanSettings.ScanSize.Width + " x " + metadata.ScanSettings.ScanSize.Height);
        }
    }
}

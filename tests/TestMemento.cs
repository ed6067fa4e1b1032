namespace Rendario.Imaging.Tests
{
    using Rendario.Common.Metadata.Interfaces.Quantified;
    using Com = Rendario.Imaging.gen;

    /// <summary>
    /// Builds mementos for the tests.
    /// </summary>
    internal static class TestMemento
    {
        /// <summary>
        /// Builds a section from name and value pairs; a section value is added as a nested
        /// section, any other value as a unitless item.
        /// </summary>
        public static MementoItemSection Section(params object[] namesAndValues)
        {
            var section = new MementoItemSection();
            for (int i = 0; i < namesAndValues.Length; i += 2)
            {
                var name = (string)namesAndValues[i];
                var nested = namesAndValues[i + 1] as MementoItemSection;
                if (nested != null)
                {
                    section.AddSection(name, nested);
                }
                else
                {
                    section.AddItem(name, Com.enMementoItemUnit.MEMENTO_UNIT_unitless, namesAndValues[i + 1]);
                }
            }

            return section;
        }

        /// <summary>
        /// Converts a memento built from name and value pairs, as CreateMementoFromCom is reached
        /// from ConvertToMetadata, and hands out the new memento.
        /// </summary>
        public static IMetadataQuantified Convert(out Memento memento, params object[] namesAndValues)
        {
            Com.IMemento comMemento = MementoHelper.GetComMemento(new Memento(Section(namesAndValues)));
            return MementoHelper.CreateMementoFromCom(comMemento, out memento);
        }
    }
}

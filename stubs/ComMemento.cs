// Stand-in for the COM memento library's interop types (Rendario.Imaging.gen), which cannot be had
// here. There is no COM on this machine, so these are plain managed classes with only the members
// that src/ calls.

namespace Rendario.Imaging.gen
{
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// The unit of a memento item; MEMENTO_UNIT_none marks a section.
    /// </summary>
    public enum enMementoItemUnit
    {
        MEMENTO_UNIT_none,
        MEMENTO_UNIT_unitless,
        MEMENTO_UNIT_volt,
        MEMENTO_UNIT_meter,
        MEMENTO_UNIT_radian
    }

    /// <summary>
    /// One named item of a memento; a section item's value is its <see cref="IMementoSection"/>.
    /// </summary>
    public interface IMementoItem
    {
        string Name { get; }

        enMementoItemUnit Unit { get; }

        object Value { get; }

        /// <summary>
        /// True when the item holds a value.
        /// </summary>
        bool Valid { get; }

        /// <summary>
        /// The section item that holds this item; null at the top.
        /// </summary>
        IMementoItem Parent { get; }
    }

    /// <summary>
    /// The items of a section, in the order they were added.
    /// </summary>
    public interface IMementoSection
    {
        IEnumerable<IMementoItem> Items { get; }
    }

    /// <summary>
    /// A whole memento.
    /// </summary>
    public interface IMemento
    {
        IEnumerable<IMementoItem> Items { get; }

        /// <summary>
        /// Finds the item at a dotted path of names, such as "View.ActiveBeam"; null where there is none.
        /// </summary>
        IMementoItem Find(string path);
    }

    /// <summary>
    /// A collection that items and sections are added to.
    /// </summary>
    public interface MementoItemCollection : IMementoSection
    {
        void AddItem(string name, enMementoItemUnit unit, object value);

        void AddSection(string name, MementoItemCollection section);
    }

    /// <summary>
    /// The collection that items and sections are added to.
    /// </summary>
    public class MementoItemCollectionClass : MementoItemCollection
    {
        private readonly List<MementoItemClass> items = new List<MementoItemClass>();

        public IEnumerable<IMementoItem> Items
        {
            get { return items; }
        }

        public void AddItem(string name, enMementoItemUnit unit, object value)
        {
            items.Add(new MementoItemClass(name, unit, value));
        }

        /// <summary>
        /// Adds a section item whose value is the section; the section's items get it as their parent.
        /// </summary>
        public void AddSection(string name, MementoItemCollection section)
        {
            var sectionItem = new MementoItemClass(name, enMementoItemUnit.MEMENTO_UNIT_none, section);
            foreach (MementoItemClass item in section.Items)
            {
                item.Parent = sectionItem;
            }

            items.Add(sectionItem);
        }
    }

    /// <summary>
    /// Creates mementos.
    /// </summary>
    public class MementoFactoryClass
    {
        public IMemento CreateMemento(MementoItemCollection items)
        {
            return new MementoClass(items);
        }
    }

    internal class MementoItemClass : IMementoItem
    {
        public MementoItemClass(string name, enMementoItemUnit unit, object value)
        {
            Name = name;
            Unit = unit;
            Value = value;
        }

        public string Name { get; }

        public enMementoItemUnit Unit { get; }

        public object Value { get; }

        public bool Valid
        {
            get { return Value != null; }
        }

        public IMementoItem Parent { get; set; }
    }

    internal class MementoClass : IMemento
    {
        private readonly IMementoSection root;

        public MementoClass(IMementoSection root)
        {
            this.root = root;
        }

        public IEnumerable<IMementoItem> Items
        {
            get { return root.Items; }
        }

        public IMementoItem Find(string path)
        {
            IMementoSection section = root;
            IMementoItem found = null;
            foreach (string name in path.Split('.'))
            {
                found = section == null ? null : section.Items.FirstOrDefault(i => i.Name == name);
                if (found == null)
                {
                    return null;
                }

                section = found.Value as IMementoSection;
            }

            return found;
        }
    }
}

namespace Rendario.Imaging
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// The items of a memento, in the order they were added.
    /// </summary>
    [Serializable]
    public class MementoItemCollection
    {
        private readonly List<MementoItem> items = new List<MementoItem>();

        /// <summary>
        /// The items, in the order they were added.
        /// </summary>
        public IEnumerable<MementoItem> Values
        {
            get
            {
                return items;
            }
        }

        /// <summary>
        /// Adds an item with a value.
        /// </summary>
        public void AddItem(string name, MementoItemUnit unit, object value)
        {
            items.Add(new MementoItem(name, unit, value));
        }

        /// <summary>
        /// Adds a nested section, as an item with unit None.
        /// </summary>
        public void AddSection(string name, MementoItemSection section)
        {
            AddItem(name, MementoItemUnit.None, section);
        }
    }
}

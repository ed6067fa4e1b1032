namespace Rendario.Imaging
{
    using System;

    /// <summary>
    /// One named item of a memento: a value with its unit, or a section with unit None.
    /// </summary>
    [Serializable]
    public class MementoItem
    {
        /// <summary>
        /// Creates an item.
        /// </summary>
        /// <param name="name">The item's name.</param>
        /// <param name="unit">The item's unit; None for a section.</param>
        /// <param name="value">The item's value; a <see cref="MementoItemSection"/> for a section.</param>
        public MementoItem(string name, MementoItemUnit unit, object value)
        {
            Name = name;
            Unit = unit;
            Value = value;
        }

        public string Name { get; }

        public MementoItemUnit Unit { get; }

        public object Value { get; }
    }
}

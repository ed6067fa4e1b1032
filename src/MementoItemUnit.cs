namespace Rendario.Imaging
{
    using System;
    using Com = Rendario.Imaging.gen;

    /// <summary>
    /// The unit of a memento item; <see cref="None"/> marks a section.
    /// </summary>
    /// <remarks>Converts implicitly to and from the COM unit enum.</remarks>
    [Serializable]
    public struct MementoItemUnit
    {
        /// <summary>
        /// The unit of a section.
        /// </summary>
        public static readonly MementoItemUnit None = Com.enMementoItemUnit.MEMENTO_UNIT_none;

        /// <summary>
        /// The COM unit this unit stands for.
        /// </summary>
        private readonly Com.enMementoItemUnit unit;

        private MementoItemUnit(Com.enMementoItemUnit unit)
        {
            this.unit = unit;
        }

        public static implicit operator MementoItemUnit(Com.enMementoItemUnit unit)
        {
            return new MementoItemUnit(unit);
        }

        public static implicit operator Com.enMementoItemUnit(MementoItemUnit unit)
        {
            return unit.unit;
        }

        public static bool operator ==(MementoItemUnit left, MementoItemUnit right)
        {
            return left.unit == right.unit;
        }

        public static bool operator !=(MementoItemUnit left, MementoItemUnit right)
        {
            return left.unit != right.unit;
        }

        public override bool Equals(object obj)
        {
            return obj is MementoItemUnit && ((MementoItemUnit)obj).unit == unit;
        }

        public override int GetHashCode()
        {
            return unit.GetHashCode();
        }
    }
}

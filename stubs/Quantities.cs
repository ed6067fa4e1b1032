// Stand-in for the Rendario.Common.Quantities library, which cannot be had here: each quantity
// keeps its value as given, with only the members that src/ calls.

namespace Rendario.Common.Quantities
{
    using System;

    /// <summary>
    /// A value of some physical quantity.
    /// </summary>
    [Serializable]
    public class Quantity
    {
        public Quantity(double value)
        {
            Value = value;
        }

        public double Value { get; }
    }

    [Serializable]
    public class Length : Quantity
    {
        public Length(double value) : base(value)
        {
        }
    }

    [Serializable]
    public class Angle : Quantity
    {
        public Angle(double value) : base(value)
        {
        }
    }

    [Serializable]
    public class Voltage : Quantity
    {
        public Voltage(double value) : base(value)
        {
        }
    }

    [Serializable]
    public class Current : Quantity
    {
        public Current(double value) : base(value)
        {
        }
    }

    [Serializable]
    public class Temperature : Quantity
    {
        public Temperature(double value) : base(value)
        {
        }
    }

    [Serializable]
    public class Time : Quantity
    {
        public Time(double value) : base(value)
        {
        }
    }

    [Serializable]
    public class Pressure : Quantity
    {
        public Pressure(double value) : base(value)
        {
        }
    }

    [Serializable]
    public class Magnitude : Quantity
    {
        public Magnitude(double value) : base(value)
        {
        }
    }

    /// <summary>
    /// A pair of values along X and Y.
    /// </summary>
    [Serializable]
    public struct Point<T>
    {
        public Point(T x, T y)
        {
            X = x;
            Y = y;
        }

        public T X { get; }

        public T Y { get; }
    }
}

// Stand-in for the outside document library's C1.Document.Unit: a length with its unit, and conversion between units.
using System;
using System.Globalization;

namespace C1.Document
{
    /// <summary>A length value with its unit of measurement.</summary>
    public struct Unit
    {
        private readonly double _value;
        private readonly UnitTypeEnum _units;

        public Unit(double value, UnitTypeEnum units)
        {
            _value = value;
            _units = units;
        }

        /// <summary>Gets this value converted to the specified units.</summary>
        public double Convert(UnitTypeEnum units)
        {
            return Convert(_value, _units, units);
        }

        /// <summary>How many of the unit make one inch (pixels and WPF units are taken at 96 dpi; Document is twips).</summary>
        public static double UnitsPerInch(UnitTypeEnum units)
        {
            switch (units)
            {
                case UnitTypeEnum.Document:
                case UnitTypeEnum.Twip:
                    return 1440d;
                case UnitTypeEnum.Point:
                    return 72d;
                case UnitTypeEnum.Pixel:
                case UnitTypeEnum.WPF:
                    return 96d;
                case UnitTypeEnum.Inch:
                    return 1d;
                case UnitTypeEnum.Mm:
                    return 25.4d;
                case UnitTypeEnum.Cm:
                    return 2.54d;
                default:
                    throw new ArgumentOutOfRangeException("units");
            }
        }

        /// <summary>Converts a value between units.</summary>
        public static double Convert(double value, UnitTypeEnum from, UnitTypeEnum to)
        {
            if (from == to || (IsTwips(from) && IsTwips(to)))
                return value;
            return value / UnitsPerInch(from) * UnitsPerInch(to);
        }

        /// <summary>Converts a value in the specified units to device units at the specified resolution (dots per inch).</summary>
        public static double Convert(double value, UnitTypeEnum from, double dpi)
        {
            return value / UnitsPerInch(from) * dpi;
        }

        /// <summary>Converts a value in device units at the specified resolution to the specified units.</summary>
        public static double Convert(double value, double dpi, UnitTypeEnum to)
        {
            return value / dpi * UnitsPerInch(to);
        }

        private static bool IsTwips(UnitTypeEnum u)
        {
            return u == UnitTypeEnum.Twip || u == UnitTypeEnum.Document;
        }

        public override string ToString()
        {
            string suffix;
            switch (_units)
            {
                case UnitTypeEnum.Inch: suffix = "in"; break;
                case UnitTypeEnum.Mm: suffix = "mm"; break;
                case UnitTypeEnum.Cm: suffix = "cm"; break;
                case UnitTypeEnum.Point: suffix = "pt"; break;
                case UnitTypeEnum.Pixel: suffix = "px"; break;
                case UnitTypeEnum.WPF: suffix = "dip"; break;
                default: suffix = "tw"; break;
            }
            return _value.ToString(CultureInfo.InvariantCulture) + suffix;
        }
    }
}

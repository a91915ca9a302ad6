/*
 * Each setting holds a current value next to its defaults. RangeSetting keeps its default, minimum
 * and maximum in a SettingDefaults and starts at the default, while BooleanSetting keeps only a
 * default. The integer, double and boolean forms convert implicitly to their plain type, so a
 * setting can stand where a number or flag is expected.
 */
using System;

namespace BRASATEC.Application
{
    /// <summary>
    /// The default, minimum and maximum of a setting.
    /// </summary>
    public class SettingDefaults<T>
    {
        /// <summary>
        /// The three values are stored as given, and the constructor does not order or check them
        /// against one another.
        /// </summary>
        public SettingDefaults(T tDefault, T tMinimum, T tMaximum)
        {
            Default = tDefault;
            Minimum = tMinimum;
            Maximum = tMaximum;
        }

        public T Default { get; private set; }
        public T Minimum { get; private set; }
        public T Maximum { get; private set; }
    }

    /// <summary>
    /// A setting with a range. Any value is stored; IsValid tells whether it lies in the range.
    /// </summary>
    public class RangeSetting<T> where T : IComparable<T>
    {
        public RangeSetting(T tDefault, T tMinimum, T tMaximum)
        {
            Defaults = new SettingDefaults<T>(tDefault, tMinimum, tMaximum);
            Value = tDefault;
        }

        public T Value { get; set; }
        public SettingDefaults<T> Defaults { get; private set; }

        public bool IsValid
        {
            get
            {
                // Both bounds are inclusive and the value is never clamped; with range 1..10, the
                // values 1 and 10 are valid and 11 is not.
                return Value.CompareTo(Defaults.Minimum) >= 0 && Value.CompareTo(Defaults.Maximum) <= 0;
            }
        }
    }

    public class IntegerSetting : RangeSetting<int>
    {
        public IntegerSetting(int iDefault, int iMinimum, int iMaximum)
            : base(iDefault, iMinimum, iMaximum)
        {
        }

        /// <summary>
        /// The conversion yields the current Value rather than Default, and a null setting throws
        /// NullReferenceException.
        /// </summary>
        public static implicit operator int(IntegerSetting setting)
        {
            return setting.Value;
        }
    }

    public class DoubleSetting : RangeSetting<double>
    {
        public DoubleSetting(double dDefault, double dMinimum, double dMaximum)
            : base(dDefault, dMinimum, dMaximum)
        {
        }

        public static implicit operator double(DoubleSetting setting)
        {
            return setting.Value;
        }
    }

    public class BooleanSetting
    {
        public BooleanSetting(bool bDefault)
        {
            Default = bDefault;
            Value = bDefault;
        }

        public bool Value { get; set; }
        public bool Default { get; private set; }

        public static implicit operator bool(BooleanSetting setting)
        {
            return setting.Value;
        }
    }
}

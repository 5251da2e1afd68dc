/*
 * Lets a ConditionList be set from, and written out as, a string through the component-model type
 * converter machinery: a string becomes a new ConditionList parsed by its constructor, and a
 * ConditionList returns to text through its ToString.
 */
using System;
using System.ComponentModel;
using System.Globalization;

namespace BELRIDOR.FoundationLibrary
{
    /// <summary>Converts a ConditionList from and to its "a|b|c" string form.</summary>
    public class ConditionListConverter : TypeConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            var s = value as string;
            if (s != null)
                return new ConditionList(s);
            // Any other value goes to the base TypeConverter, which throws NotSupportedException
            // for what it cannot convert.
            return base.ConvertFrom(context, culture, value);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string) && value is ConditionList)
                return value.ToString();
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}

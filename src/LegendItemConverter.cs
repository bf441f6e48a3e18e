/*
 * Lets designer code serialization rebuild a LegendItem. ConvertTo describes the item as a call to
 * LegendItem's one-string constructor, with the item's str field as the argument.
 */
using System;
using System.Reflection;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;

namespace ChartControl
{
    internal class LegendItemConverter : TypeConverter
    {

        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            if (destinationType == typeof(InstanceDescriptor))
            {
                return true;
            }
            return base.CanConvertTo(context, destinationType);
        }

        public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture,
          object value, Type destinationType)
        {
            if (destinationType == typeof(InstanceDescriptor) && value is LegendItem)
            {
                LegendItem li = value as LegendItem;
                // Only a public constructor with exactly one string parameter matches. If none
                // exists, or value is not a LegendItem, the base TypeConverter handles the
                // request.
                ConstructorInfo ci = typeof(LegendItem).GetConstructor(new Type[] { typeof(string) });
                if (ci != null)
                    return new InstanceDescriptor(ci, new object[] { li.str });
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}

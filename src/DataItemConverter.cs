/*
 * Lets designer code serialization rebuild a DataItem. ConvertTo describes the item as a call to
 * DataItem's constructor that takes one string, and passes the item's str field as that argument.
 */
using System;
using System.Reflection;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;

namespace ChartControl
{
    internal class DataItemConverter : TypeConverter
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
            if (destinationType == typeof(InstanceDescriptor) && value is DataItem)
            {
                DataItem di = value as DataItem;
                // Only a public constructor with exactly one string parameter matches. If none
                // exists, or value is not a DataItem, the base TypeConverter handles the request.
                ConstructorInfo ci = typeof(DataItem).GetConstructor(new Type[] { typeof(string) });
                if (ci != null)
                    return new InstanceDescriptor(ci, new object[] { di.str });
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}

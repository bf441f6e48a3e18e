/*
 * Lets designer code serialization rebuild a ColorItem. CanConvertTo reports support for
 * InstanceDescriptor, and ConvertTo describes the item as a call to ColorItem's one-string
 * constructor that carries its color.
 */
using System;
using System.Reflection;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;

namespace ChartControl
{
    internal class ColorItemConverter : TypeConverter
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
            if (destinationType == typeof(InstanceDescriptor) && value is ColorItem)
            {
                ColorItem ci = value as ColorItem;
                // Reflection matches only a public constructor taking exactly one string. If there
                // is none, or value is not a ColorItem, conversion falls through to the base
                // TypeConverter.
                ConstructorInfo constructor_info = typeof(ColorItem).GetConstructor(new Type[] { typeof(string) });

                if (constructor_info != null)
                {
                    // Channels are joined in A,R,G,B order, so opaque red gives "255,255,0,0". The
                    // string constructor has to read this same order to restore the color.
                    string str = ci.color.A + "," + ci.color.R + "," + ci.color.G + "," + ci.color.B;

                    return new InstanceDescriptor(constructor_info, new object[] { str });
                }
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}

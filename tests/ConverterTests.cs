/*
 * Checks that each chart item class has a type converter that turns an item into an
 * InstanceDescriptor for a constructor taking one string, and that invoking it rebuilds the item.
 * roundTrip asserts both things and returns the rebuilt item, and the one test compares each
 * rebuilt item's key field with the original's.
 */
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Drawing;
using ChartControl;
using Xunit;

public class ConverterTests
{
    static object roundTrip(object item)
    {
        TypeConverter converter = TypeDescriptor.GetConverter(item);
        Assert.True(converter.CanConvertTo(typeof(InstanceDescriptor)));
        InstanceDescriptor descriptor = (InstanceDescriptor)converter.ConvertTo(item, typeof(InstanceDescriptor));
        Assert.Equal(new[] { typeof(string) }, System.Array.ConvertAll(((System.Reflection.ConstructorInfo)descriptor.MemberInfo).GetParameters(), p => p.ParameterType));
        return descriptor.Invoke();
    }

    [Fact]
    public void eachItemBecomesItsConstructorCall()
    {
        // The ColorItem is built from a Color, yet its descriptor calls the string constructor, so
        // the alpha of 128 must survive the trip through that string.
        Assert.Equal(Color.FromArgb(128, 10, 20, 30), ((ColorItem)roundTrip(new ColorItem(Color.FromArgb(128, 10, 20, 30)))).color);
        Assert.Equal("sales", ((DataItem)roundTrip(new DataItem("sales"))).str);
        Assert.Equal("Sales", ((LegendItem)roundTrip(new LegendItem("Sales"))).str);
        Assert.Equal("~/pin.png", ((ImageItem)roundTrip(new ImageItem("~/pin.png"))).Image);
    }
}

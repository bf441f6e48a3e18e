/*
 * Converts a double to a decimal with a floor of zero, so negatives and zero give 0. Doubles that
 * Convert.ToDecimal rejects give decimal.MaxValue when positive.
 */
using System;

namespace ChartControl
{
    internal static class FixDecimal
    {
        public static decimal fix(double d)
        {
            try
            {
                decimal x = System.Convert.ToDecimal(d);
                return x > 0 ? x : 0;
            }
            catch
            {
                // For example, 1e30 exceeds the decimal range and ends up here.
                if (d > 0)
                {
                    return decimal.MaxValue;
                }
                else if (d < 0)
                {
                    return 0;
                }
                else
                {
                    return 0;
                }
            }
        }
    }
}

using System;
using System.Collections.Generic;
using System.Data;
using ChartControl;
using Xunit;

public class StatisticsTests
{
    /// <summary>
    /// Fills the series column with model(x) for x = 0..n-1 and asks Statistics for the derived
    /// series; returns the table and the legend item of the derived series.
    /// </summary>
    static DataTable derive(string series, Func<double, double> model, int n, out LegendItem legend)
    {
        DataTable dt = new DataTable();
        dt.Columns.Add("sales", typeof(decimal));
        for (int x = 0; x < n; x++)
            dt.Rows.Add((decimal)model(x));
        legend = new LegendItem("Sales");
        Statistics.rezolve(dt, new List<DataItem> { new DataItem(series) }, new List<LegendItem> { legend });
        return dt;
    }

    [Theory]
    // x counts the rows from 0, or from 1 for the fits of a logarithm, a power and a hyperbola.
    [InlineData("_RegrLinear_sales", 0, "y = 2*x + 1")]
    [InlineData("_RegrExponential_sales", 1, "y = 1 + 2*e^(0.3*x)")]
    [InlineData("_RegrLogarithmic_10_sales", 2, "y = 3*log10(x) + 2")]
    [InlineData("_RegrPowerCurve_1_sales", 3, "y = 2*x^1.5")]
    [InlineData("_RegrPolynomial_3_sales", 4, "y = 0.5*x^3 - 2*x^2 + 1*x + 4")]
    [InlineData("_RegrParabolic_sales", 5, "y = 1.5*x^2 - 3*x + 2")]
    [InlineData("_RegrHyperbolic_sales", 6, "y = 1/(0.5*x + 1)")]
    public void regressionFindsTheModelOfItsData(string series, int model, string equation)
    {
        Func<double, double>[] models = {
            x => 2 * x + 1,
            x => 1 + 2 * Math.Exp(0.3 * x),
            x => 3 * Math.Log10(x + 1) + 2,
            x => 2 * Math.Pow(x + 1, 1.5),
            x => 0.5 * x * x * x - 2 * x * x + x + 4,
            x => 1.5 * x * x - 3 * x + 2,
            x => 1 / (0.5 * (x + 1) + 1) };
        LegendItem legend;
        DataTable dt = derive(series, models[model], 8, out legend);

        for (int i = 0; i < 8; i++)
            Assert.Equal(Math.Max(0, models[model](i)), Convert.ToDouble(dt.Rows[i][series]), 3);
        Assert.Equal(": " + equation, legend.hint);
    }

    [Fact]
    public void regressionThatCannotBeFittedLeavesNoEquation()
    {
        LegendItem legend;
        // The logarithm of a value of 0 or less has no power curve.
        DataTable dt = derive("_RegrPowerCurve_1_sales", x => x - 2, 5, out legend);
        Assert.Equal("", legend.hint);
        Assert.Equal(0m, dt.Rows[4]["_RegrPowerCurve_1_sales"]);
        // One point fits no line.
        derive("_RegrLinear_sales", x => 5, 1, out legend);
        Assert.Equal("", legend.hint);
        // Four points fit no polynomial of order 4.
        derive("_RegrPolynomial_4_sales", x => x, 4, out legend);
        Assert.Equal("", legend.hint);
    }

    [Theory]
    [InlineData("_ArithmeticAvg_sales", 2.0, 3.5)]
    [InlineData("_GeometricAvg_sales", 7.0, 2.7285232036427298)]
    [InlineData("_HarmonicAvg_sales", 7.0, 2.1098901098901099)]
    [InlineData("_Median_sales", 7.0, 3.0)]
    [InlineData("_Mode_sales", 7.0, 2.3333333333333335)]
    [InlineData("_RunningAvg_2_sales", 3.0, 3.0)]
    [InlineData("_RunningAvg_2_sales", 1.0, 1.0)]
    public void averagesFillTheirSeries(string series, double row, double expected)
    {
        // The product 3072 has the 8th root 2.7285; the mean of the reciprocals is 0.474; the
        // median of 1, 1, 2, 2, 4, 4, 6, 8 is 3; 1, 2 and 4 tie as the mode, so it is 7 / 3; the
        // running average of 2 at row 3 is (2 + 4) / 2, and at row 1, its first full window,
        // (1 + 1) / 2.
        double[] values = { 1, 1, 2, 4, 2, 4, 8, 6 };
        LegendItem legend;
        DataTable dt = derive(series, x => values[(int)x], values.Length, out legend);
        Assert.Equal(expected, Convert.ToDouble(dt.Rows[(int)row][series]), 6);
    }
}

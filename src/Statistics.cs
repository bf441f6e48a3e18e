/*
 * Adds derived statistic columns to a DataTable, where each derived column's name says which
 * statistic to compute and from which base column. Statistics.rezolve hands every series name to
 * all helper classes. Each helper returns at once when the name lacks its own prefix. Otherwise it
 * parses the base column, plus a window, factor or order for some, adds the column if needed and
 * writes a value into every row. Averages write one constant to all rows, the running average a
 * trailing mean per row, regressions a fitted value per row with the row position as x, and random
 * data a new number per row; isStatisticsField reuses the same parsers to map a derived name back
 * to its base.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace ChartControl
{
    /// <summary>
    /// Entry point that applies every statistic helper to a list of series and maps derived column
    /// names back to their base columns.
    /// </summary>
    public static class Statistics
    {
        /// <summary>
        /// Processes series in list order, pairing the i-th series with the i-th legend item. When
        /// the legend is shorter, a fresh LegendItem gets the regression text and is not stored in
        /// the list. A series named after a plain column passes through unchanged. No prefix is the
        /// start of another, so at most one helper acts per name. A statistic built on another
        /// derived column needs that column's series earlier in serii, since its base must already
        /// be in dt.
        /// </summary>
        public static void rezolve(DataTable dt, List<DataItem> serii, List<LegendItem> legend)
        {
            int ix = 0;
            LegendItem li;
            foreach (DataItem ds in serii)
            {
                li = new LegendItem();
                // Reuses the legend item at the same index; otherwise the new item made on the
                // line above is kept.
                if (legend.Count > ix) li = legend[ix];
                ArithmeticAverage.addArithmeticAverage(dt, ds.str);
                GeometricAverage.addGeometricAverage(dt, ds.str);
                HarmonicAverage.addHarmonicAverage(dt, ds.str);
                Median.addMedianAverage(dt, ds.str);
                Mode.addModeAverage(dt, ds.str);
                RunningAverage.addRunningAverage(dt, ds.str);
                RegrExponential.addExponentialRegression(dt, ds.str, li);
                RegrLinear.addLinearRegression(dt, ds.str, li);
                RegrLogarithmic.addLogarithmicRegression(dt, ds.str, li);
                RegrPowerCurve.addPowerCurveRegression(dt, ds.str, li);
                RegrPolynomial.addPolynomialRegression(dt, ds.str, li);
                RegrParabolic.addParabolicRegression(dt, ds.str, li);
                RegrHyperbolic.addHyperbolicRegression(dt, ds.str, li);
                RandomData.addRandomData(dt, ds.str);
                ix++;
            }
        }
        /// <summary>
        /// Returns the base column named by a derived column name, or null when no parser
        /// recognises it. Parsers are tried in a fixed order and the first hit wins. The six
        /// averages return whatever their parser yields, including an empty string for a bare
        /// prefix. For the regressions and random data an empty result is skipped and the search
        /// moves on. The out values k are parsed but not used here.
        /// </summary>
        internal static String isStatisticsField(String ColumnName)
        {
            String tmp;
            int k;
            tmp = ArithmeticAverage.getArithmeticAverageBaseColumn(ColumnName);
            if (tmp != null) return tmp;
            tmp = GeometricAverage.getGeometricAverageBaseColumn(ColumnName);
            if (tmp != null) return tmp;
            tmp = HarmonicAverage.getHarmonicAverageBaseColumn(ColumnName);
            if (tmp != null) return tmp;
            tmp = Median.getMedianAverageBaseColumn(ColumnName);
            if (tmp != null) return tmp;
            tmp = Mode.getModeAverageBaseColumn(ColumnName);
            if (tmp != null) return tmp;
            tmp = RunningAverage.getRunningAverageBaseColumn(ColumnName);
            if (tmp != null) return tmp;
            tmp = RegrExponential.getRegrExponentialBaseColumn(ColumnName);
            if (tmp != null && tmp != String.Empty) return tmp;
            tmp = RegrLinear.getRegrLinearBaseColumn(ColumnName);
            if (tmp != null && tmp != String.Empty) return tmp;
            tmp = RegrLogarithmic.getRegrLogarithmicBaseColumn(ColumnName, out k);
            if (tmp != null && tmp != String.Empty) return tmp;
            tmp = RegrPowerCurve.getRegrPowerCurveBaseColumn(ColumnName, out k);
            if (tmp != null && tmp != String.Empty) return tmp;
            tmp = RegrPolynomial.getRegrPolynomialBaseColumn(ColumnName, out k);
            if (tmp != null && tmp != String.Empty) return tmp;
            tmp = RegrParabolic.getRegrParabolicBaseColumn(ColumnName);
            if (tmp != null && tmp != String.Empty) return tmp;
            tmp = RegrHyperbolic.getRegrHyperbolicBaseColumn(ColumnName);
            if (tmp != null && tmp != String.Empty) return tmp;
            // For random data the result is the fixed text "RandomData" rather than a column name.
            tmp = RandomData.getRandomDataBaseColumn(ColumnName, out k);
            if (tmp != null && tmp != String.Empty) return tmp;
            return null;

        }


    }

    /// <summary>
    /// Fills a column named "_RandomData_&lt;max&gt;" with random numbers scaled by max; no base
    /// column is read.
    /// </summary>
    public static class RandomData
    {
        public static string getName(int max)
        {
            return "_RandomData_" + max.ToString();
        }
        /// <summary>
        /// Each row gets r.NextDouble() * max, so for "_RandomData_100" every value lies in [0,
        /// 100), and a negative max gives values in (max, 0]. A new Random is made per call, and an
        /// existing column of that name is reused and overwritten.
        /// </summary>
        public static void addRandomData(DataTable dt, string colName)
        {
            int max = 666;
            string tmpBase = getRandomDataBaseColumn(colName, out max);
            if (tmpBase == null) return;
            if (dt.Columns[colName] == null)
                dt.Columns.Add(colName, System.Type.GetType("System.Decimal"));
            Random r = new Random();
            foreach (DataRow dr in dt.Rows)
            {

                dr[colName] = r.NextDouble() * max;

            }

        }
        /// <summary>
        /// Accepts only the prefix followed by text that int.Parse can read; anything else,
        /// including an empty suffix, gives null. On success max holds that number and the fixed
        /// marker "RandomData" is returned, as there is no base column to name.
        /// </summary>
        internal static String getRandomDataBaseColumn(string colName, out int max)
        {
            max = 666;
            if (!colName.StartsWith("_RandomData_")) return null;
            String tmp = colName.Replace("_RandomData_", "");
            try
            {
                max = int.Parse(tmp);
            }
            catch { return null; }
            return "RandomData";
        }


    }

    /// <summary>
    /// Writes the plain mean of the base column into every row of the derived column.
    /// </summary>
    public static class ArithmeticAverage
    {
        public static string getName(string baseColumnName)
        {
            return "_ArithmeticAvg_" + baseColumnName;
        }
        public static void addArithmeticAverage(DataTable dt, string colName)
        {
            string tmpBase = getArithmeticAverageBaseColumn(colName);
            if (tmpBase == null) return;
            //verific daca exista colana de baza in datatable!
            if (dt.Columns[tmpBase] == null)
                throw new Exception("Invalid Column Name" + tmpBase);

            // The derived column is created as Decimal only when missing; an existing column keeps
            // its type and its values are overwritten below.
            if (dt.Columns[colName] == null)
                dt.Columns.Add(colName, System.Type.GetType("System.Decimal"));
            decimal ar = new decimal(0);
            foreach (DataRow dr in dt.Rows)
            {
                // Sums in decimal, so each cell must convert to decimal; for 1, 2 and 6 the sum is
                // 9 and the mean written below is 3.
                ar += Convert.ToDecimal(dr[tmpBase]);
            }
            // The row-count check keeps an empty table from dividing by zero; such a table has no
            // rows to receive the 0.
            if (dt.Rows.Count > 0) ar = ar / dt.Rows.Count;

            foreach (DataRow dr in dt.Rows)
            {
                dr[colName] = ar;
            }

        }
        /// <summary>
        /// Strips the prefix to get the base name. Replace removes every occurrence of the prefix,
        /// not only the leading one, and a bare prefix yields an empty string.
        /// </summary>
        internal static String getArithmeticAverageBaseColumn(String colName)
        {
            if (!colName.StartsWith("_ArithmeticAvg_")) return null;
            return colName.Replace("_ArithmeticAvg_", "");
        }
    }
    /// <summary>
    /// Writes the geometric mean, the n-th root of the product of the n base values, into every
    /// row.
    /// </summary>
    public static class GeometricAverage
    {
        public static string getName(string baseColumnName)
        {
            return "_GeometricAvg_" + baseColumnName;
        }
        public static void addGeometricAverage(DataTable dt, string colName)
        {
            string tmpBase = getGeometricAverageBaseColumn(colName);
            if (tmpBase == null) return;
            //verific daca exista colana de baza in datatable!
            if (dt.Columns[tmpBase] == null)
                throw new Exception("Invalid Column Name" + tmpBase);

            if (dt.Columns[colName] == null)
                dt.Columns.Add(colName, System.Type.GetType("System.Decimal"));
            // Multiplies in double; for 2 and 8 the product is 16 and the square root written is
            // 4. Any zero value makes the result 0, and many large or tiny values can push the
            // product to infinity or toward 0 before the root is taken.
            double ar = 1;
            foreach (DataRow dr in dt.Rows)
            {
                ar *= Convert.ToDouble(dr[tmpBase]);
            }
            // A negative product gives NaN unless 1 / n is whole, which is only n = 1. With no
            // rows the exponent is 1.0 / 0, which is infinity, but the loop below then writes
            // nothing.
            ar = Math.Pow(ar, 1.0 / dt.Rows.Count);

            foreach (DataRow dr in dt.Rows)
            {
                dr[colName] = ar;
            }

        }
        internal static String getGeometricAverageBaseColumn(String colName)
        {
            if (!colName.StartsWith("_GeometricAvg_")) return null;
            return colName.Replace("_GeometricAvg_", "");
        }
    }
    /// <summary>
    /// Writes the harmonic mean into every row; a zero value adds nothing to the reciprocal sum but
    /// still counts in the divisor.
    /// </summary>
    public static class HarmonicAverage
    {
        public static string getName(string baseColumnName)
        {
            return "_HarmonicAvg_" + baseColumnName;
        }
        public static void addHarmonicAverage(DataTable dt, string colName)
        {
            string tmpBase = getHarmonicAverageBaseColumn(colName);
            if (tmpBase == null) return;
            //verific daca exista colana de baza in datatable!
            if (dt.Columns[tmpBase] == null)
                throw new Exception("Invalid Column Name" + tmpBase);

            if (dt.Columns[colName] == null)
                dt.Columns.Add(colName, System.Type.GetType("System.Decimal"));
            double ar = 0;
            double tmp;

            foreach (DataRow dr in dt.Rows)
            {
                tmp = Convert.ToDouble(dr[tmpBase]);
                // For values 0 and 2 the sum is 0.5, the mean becomes 0.25 and the written result
                // is 4.
                ar += tmp == 0 ? 0 : 1 / tmp;
            }
            // Mean of the reciprocals, e.g. 1, 2, 4 gives 1.75 / 3 ≈ 0.583, so the result is ≈
            // 1.714. Only a mean of 0 is not inverted on the next line; it is written as is.
            if (dt.Rows.Count > 0) ar = (1.0 / dt.Rows.Count) * ar;
            //daca e 0 de eroare  1/0!!
            if (ar != 0) ar = 1 / ar;

            foreach (DataRow dr in dt.Rows)
            {
                dr[colName] = ar;
            }

        }
        internal static String getHarmonicAverageBaseColumn(String colName)
        {
            if (!colName.StartsWith("_HarmonicAvg_")) return null;
            return colName.Replace("_HarmonicAvg_", "");
        }
    }
    /// <summary>
    /// Writes the median of the base column into every row.
    /// </summary>
    public static class Median
    {
        public static string getName(string baseColumnName)
        {
            return "_Median_" + baseColumnName;
        }
        public static void addMedianAverage(DataTable dt, string colName)
        {
            string tmpBase = getMedianAverageBaseColumn(colName);
            if (tmpBase == null) return;
            //verific daca exista colana de baza in datatable!
            if (dt.Columns[tmpBase] == null)
                throw new Exception("Invalid Column Name" + tmpBase);

            if (dt.Columns[colName] == null)
                dt.Columns.Add(colName, System.Type.GetType("System.Decimal"));
            // Values are copied out as double and sorted ascending before the middle is picked.
            List<Double> arr = new List<double>(dt.Rows.Count);
            foreach (DataRow dr in dt.Rows)
            {
                arr.Add(Convert.ToDouble(dr[tmpBase]));
            }
            {
                double med = 0;
                arr.Sort();
                // Odd count takes the middle value, e.g. 3, 1, 2 gives 2. Even count averages the
                // two middle values, e.g. 4, 1, 3, 2 gives 2.5. An empty list has no middle and
                // no rows to fill.
                if ((arr.Count % 2) == 1)
                {//imperar
                    med = arr[arr.Count / 2];
                }
                else if (arr.Count > 0)
                {//epar
                    med = (arr[arr.Count / 2 - 1] + arr[arr.Count / 2]) / 2;

                }
                // Every row, whatever its own value, receives the same median.
                foreach (DataRow dr in dt.Rows)
                {
                    dr[colName] = med;
                }

            }
        }
        internal static String getMedianAverageBaseColumn(String colName)
        {
            if (!colName.StartsWith("_Median_")) return null;
            return colName.Replace("_Median_", "");
        }
    }
    /// <summary>
    /// Writes the most frequent base value into every row; when several values tie for most
    /// frequent, their mean is written.
    /// </summary>
    public static class Mode
    {
        public static string getName(string baseColumnName)
        {
            return "_Mode_" + baseColumnName;
        }
        public static void addModeAverage(DataTable dt, string colName)
        {
            string tmpBase = getModeAverageBaseColumn(colName);
            if (tmpBase == null) return;
            //verific daca exista colana de baza in datatable!
            if (dt.Columns[tmpBase] == null)
                throw new Exception("Invalid Column Name" + tmpBase);

            if (dt.Columns[colName] == null)
                dt.Columns.Add(colName, System.Type.GetType("System.Decimal"));
            // Counts occurrences keyed by each cell's ToString text, so two cells count as the
            // same value only when their text matches exactly.
            Dictionary<string, int> arr = new Dictionary<string, int>(dt.Rows.Count);
            foreach (DataRow dr in dt.Rows)
            {
                if (!arr.ContainsKey(dr[tmpBase].ToString()))
                    arr.Add(dr[tmpBase].ToString(), 1);
                else
                    arr[dr[tmpBase].ToString()]++;

            }
            {
                // The highest count starts at 0, below any value's count, so an empty table has
                // no mode and no rows to fill.
                int maxx = 0;
                // First pass finds the highest count among all keys.
                foreach (string d in arr.Keys)
                    if (maxx < arr[d]) maxx = arr[d];
                {
                    double med = 0;
                    int c = 0;
                    foreach (string d in arr.Keys)
                        if (arr[d] == maxx)
                        {
                            med += Convert.ToDouble(d);
                            c++;
                        }
                    med = med / c;
                    foreach (DataRow dr in dt.Rows)
                    {
                        dr[colName] = med;
                    }
                }


            }
        }
        internal static String getModeAverageBaseColumn(String colName)
        {
            if (!colName.StartsWith("_Mode_")) return null;
            return colName.Replace("_Mode_", "");
        }
    }
    /// <summary>
    /// Writes an n-row trailing mean, with the window size n carried in the column name.
    /// </summary>
    public static class RunningAverage
    {
        /// <summary>
        /// Builds "_RunningAvg_&lt;n&gt;_&lt;base&gt;"; for n = 3 and base Sales this gives
        /// "_RunningAvg_3_Sales".
        /// </summary>
        public static string getName(string baseColumnName, int n)
        {
            return "_RunningAvg_" + n + "_" + baseColumnName;
        }
        /// <summary>
        /// Unlike the other helpers, a name with the right prefix but an unreadable window throws
        /// instead of returning quietly.
        /// </summary>
        public static void addRunningAverage(DataTable dt, string colName)
        {
            if (!colName.StartsWith("_RunningAvg_")) return;

            String tmp = colName.Replace("_RunningAvg_", "");
            int n, k;
            // Splits at the first underscore after the prefix, so "3_Sales" gives n = 3 and base
            // "Sales", and the base may itself contain underscores. With no underscore, k is -1,
            // Substring throws, and the error is reported as an invalid name.
            try { k = tmp.IndexOf("_"); n = int.Parse(tmp.Substring(0, k)); } catch { throw new Exception("Invalid Column Name." + tmp); }

            // A window of 0 or less becomes 1, where each row simply gets its own value.
            if (n <= 0) n = 1;
            // The base name is all that follows the window's underscore.
            tmp = tmp.Substring(k + 1);

            if (tmp == null) return;
            //verific daca exista colana de baza in datatable!
            if (dt.Columns[tmp] == null)
                throw new Exception("Invalid Column Name.");

            if (dt.Columns[colName] == null)
                dt.Columns.Add(colName, System.Type.GetType("System.Decimal"));
            // The sliding sum is kept in decimal, so every base cell must convert to decimal.
            decimal tmpa = new decimal(0);
            // Keeps a sliding sum: add the new row, then drop the row n places back. For n = 3 and
            // values 1, 2, 3, 4, 5, rows 2, 3 and 4 get 6 / 3 = 2, 9 / 3 = 3 and 12 / 3 = 4.
            for (int c = 0; c < dt.Rows.Count; c++)
            {
                tmpa += Convert.ToDecimal(dt.Rows[c][tmp]);
                if (c >= n) tmpa -= Convert.ToDecimal(dt.Rows[c - n][tmp]);
                // Rows before index n - 1, whose window is not full yet, are written as 0, not as
                // a partial average.
                dt.Rows[c][colName] = c < n - 1 ? 0 : tmpa / n;
            }
        }
        /// <summary>
        /// Same parsing as addRunningAverage, but a bad window gives null instead of an exception,
        /// and n is not clamped.
        /// </summary>
        internal static String getRunningAverageBaseColumn(String colName)
        {
            if (!colName.StartsWith("_RunningAvg_")) return null;
            String tmp = colName.Replace("_RunningAvg_", "");
            int n, k;
            try { k = tmp.IndexOf("_"); n = int.Parse(tmp.Substring(0, k)); } catch { return null; }
            return tmp.Substring(k + 1);

        }
    }
    /// <summary>
    /// Fits an exponential curve to the base column, with the 0-based row position as x, and writes
    /// the fitted value for each row.
    /// </summary>
    public static class RegrExponential
    {
        public static string getName(string baseColumnName)
        {
            return "_RegrExponential_" + baseColumnName;
        }
        public static void addExponentialRegression(DataTable dt, string colName, LegendItem li)
        {
            string tmpBase = getRegrExponentialBaseColumn(colName);
            if (tmpBase == null) return;
            if (dt.Columns[tmpBase] == null)
                throw new Exception("Invalid Column Name:" + tmpBase);

            if (dt.Columns[colName] == null)
                dt.Columns.Add(colName, System.Type.GetType("System.Decimal"));
            // y= A + B *e ^ (CX) 
            List<Punct> pct = new List<Punct>();
            int ix = 0;
            foreach (DataRow dr in dt.Rows)
            {
                // Points are built in row order, so pct[i] lines up with row i when fitted values
                // are written back below.
                pct.Add(new Punct(ix++, Convert.ToDouble(dr[tmpBase])));
            }
            {
                Regression r = new Regression(pct);
                // The loop below reads y_recalc from these same Punct objects and then copies
                // r.text, so both depend on this call having run first.
                r.rezolva(Regression.RegresionType.Exponential, 0);
                ix = 0;
                foreach (DataRow dr in dt.Rows)
                {
                    // Each fitted value passes through FixDecimal.fix before it is stored.
                    dr[colName] = FixDecimal.fix(pct[ix++].y_recalc);
                }
                li.hint = r.text;

            }


        }
        internal static String getRegrExponentialBaseColumn(String colName)
        {
            if (!colName.StartsWith("_RegrExponential_")) return null;
            return colName.Replace("_RegrExponential_", "");
        }
    }
    /// <summary>
    /// Fits a straight line over x = 0, 1, 2, … and writes the line's value for each row.
    /// </summary>
    public static class RegrLinear
    {
        public static string getName(string baseColumnName)
        {
            return "_RegrLinear_" + baseColumnName;
        }
        public static void addLinearRegression(DataTable dt, string colName, LegendItem li)
        {
            string tmpBase = getRegrLinearBaseColumn(colName);
            if (tmpBase == null) return;
            if (dt.Columns[tmpBase] == null)
                throw new Exception("Invalid Column Name:" + tmpBase);

            if (dt.Columns[colName] == null)
                dt.Columns.Add(colName, System.Type.GetType("System.Decimal"));
            // y= mx + b
            List<Punct> pct = new List<Punct>();
            int ix = 0;
            foreach (DataRow dr in dt.Rows)
            {
                // x is the row position, not a column value, so the table's row order decides the
                // fit.
                pct.Add(new Punct(ix++, Convert.ToDouble(dr[tmpBase])));
            }
            {
                Regression r = new Regression(pct);
                // Passes 0 as the extra argument, as the exponential, parabolic and hyperbolic
                // fits also do.
                r.rezolva(Regression.RegresionType.Linear, 0);
                ix = 0;
                foreach (DataRow dr in dt.Rows)
                {
                    dr[colName] = FixDecimal.fix(pct[ix++].y_recalc);
                }
                // Overwrites any earlier hint on this legend item with the fit's text.
                li.hint = r.text;

            }


        }
        internal static String getRegrLinearBaseColumn(String colName)
        {
            if (!colName.StartsWith("_RegrLinear_")) return null;
            return colName.Replace("_RegrLinear_", "");
        }
    }
    /// <summary>
    /// Fits y = m*Log(x) + b; the name "_RegrLogarithmic_&lt;f&gt;_&lt;base&gt;" carries an int f
    /// that is passed to rezolva.
    /// </summary>
    public static class RegrLogarithmic
    {
        public static string getName(string baseColumnName, int n)
        {
            return "_RegrLogarithmic_" + n + "_" + baseColumnName;
        }
        public static void addLogarithmicRegression(DataTable dt, string colName, LegendItem li)
        {
            int f = 2;
            string tmpBase = getRegrLogarithmicBaseColumn(colName, out f);
            if (tmpBase == null) return;
            if (dt.Columns[tmpBase] == null)
                throw new Exception("Invalid Column Name:" + tmpBase);

            if (dt.Columns[colName] == null)
                dt.Columns.Add(colName, System.Type.GetType("System.Double"));
            // y=m*Log(x)+b
            List<Punct> pct = new List<Punct>();
            // x starts at 1 because Log(0) is undefined, so row i is fitted at x = i + 1.
            int ix = 1;
            foreach (DataRow dr in dt.Rows)
            {
                pct.Add(new Punct(ix++, Convert.ToDouble(dr[tmpBase])));
            }
            {
                Regression r = new Regression(pct);
                r.rezolva(Regression.RegresionType.Logarithmic, f);
                // The write-back index restarts at 0 because it indexes pct, not x.
                ix = 0;
                foreach (DataRow dr in dt.Rows)
                {
                    dr[colName] = FixDecimal.fix(pct[ix++].y_recalc);
                }
                li.hint = r.text;

            }
        }
        /// <summary>
        /// For "_RegrLogarithmic_2_Sales", f is 2 and the base is "Sales". A missing underscore or
        /// a non-int f gives null with f = 2, and the add method then returns without work.
        /// </summary>
        internal static String getRegrLogarithmicBaseColumn(String colName, out int f)
        {
            int k;
            if (!colName.StartsWith("_RegrLogarithmic_")) { f = 2; return null; }
            String tmp = colName.Replace("_RegrLogarithmic_", "");
            k = tmp.IndexOf("_");
            try { f = int.Parse(tmp.Substring(0, k)); tmp = tmp.Substring(k + 1); } catch { f = 2; return null; }
            return tmp;

        }
    }
    /// <summary>
    /// Fits y = A*X^B over 1-based row positions; the name carries an int f passed to rezolva.
    /// </summary>
    public static class RegrPowerCurve
    {
        /// <summary>
        /// The parser reads f with int.Parse, so a name from here is recognised only when f prints
        /// as a whole number, e.g. 3 gives "_RegrPowerCurve_3_Sales".
        /// </summary>
        public static string getName(string baseColumnName, float f)
        {
            return "_RegrPowerCurve_" + f + "_" + baseColumnName;
        }
        public static void addPowerCurveRegression(DataTable dt, string colName, LegendItem li)
        {
            int f = 1;
            string tmpBase = getRegrPowerCurveBaseColumn(colName, out f);
            if (tmpBase == null) return;
            if (dt.Columns[tmpBase] == null)
                throw new Exception("Invalid Column Name:" + tmpBase);

            if (dt.Columns[colName] == null)
                dt.Columns.Add(colName, System.Type.GetType("System.Decimal"));
            // y= A*X^B 
            List<Punct> pct = new List<Punct>();
            // x starts at 1, as in the logarithmic fit, so x = 0 never enters X^B.
            int ix = 1;
            foreach (DataRow dr in dt.Rows)
            {
                pct.Add(new Punct(ix++, Convert.ToDouble(dr[tmpBase])));
            }
            {
                Regression r = new Regression(pct);
                r.rezolva(Regression.RegresionType.PowerCurve, f);
                ix = 0;
                foreach (DataRow dr in dt.Rows)
                {
                    dr[colName] = FixDecimal.fix(pct[ix++].y_recalc);
                }
                li.hint = r.text;

            }
        }
        /// <summary>
        /// Same split as the logarithmic parser; on any mismatch f is set to 2 and null is
        /// returned.
        /// </summary>
        internal static String getRegrPowerCurveBaseColumn(String colName, out int f)
        {
            int k;
            if (!colName.StartsWith("_RegrPowerCurve_")) { f = 2; return null; }
            String tmp = colName.Replace("_RegrPowerCurve_", "");
            k = tmp.IndexOf("_");
            try { f = int.Parse(tmp.Substring(0, k)); tmp = tmp.Substring(k + 1); } catch { f = 2; return null; }
            return tmp;

        }
    }
    /// <summary>
    /// Fits a polynomial over 0-based row positions, with its order taken from the name
    /// "_RegrPolynomial_&lt;ord&gt;_&lt;base&gt;".
    /// </summary>
    public static class RegrPolynomial
    {
        public static string getName(string baseColumnName, int ord)
        {
            return "_RegrPolynomial_" + ord + "_" + baseColumnName;
        }
        public static void addPolynomialRegression(DataTable dt, string colName, LegendItem li)
        {
            int ord = 1;
            string tmpBase = getRegrPolynomialBaseColumn(colName, out ord);
            if (tmpBase == null) return;
            if (dt.Columns[tmpBase] == null)
                throw new Exception("Invalid Column Name:" + tmpBase);

            if (dt.Columns[colName] == null)
                dt.Columns.Add(colName, System.Type.GetType("System.Decimal"));
            // y= x^n * a1+...+x  * am+1
            // y= x2 * a1+x*am+1
            List<Punct> pct = new List<Punct>();
            int ix = 0;
            foreach (DataRow dr in dt.Rows)
            {
                pct.Add(new Punct(ix++, Convert.ToDouble(dr[tmpBase])));
            }
            {
                Regression r = new Regression(pct);
                // ord, as parsed from the name, is the extra argument here.
                r.rezolva(Regression.RegresionType.Polynomial, ord);
                ix = 0;
                foreach (DataRow dr in dt.Rows)
                {
                    dr[colName] = FixDecimal.fix(pct[ix++].y_recalc);
                }
                li.hint = r.text;

            }
        }
        /// <summary>
        /// The whole split sits in the try, so a missing underscore or a non-int order gives null
        /// with order 1.
        /// </summary>
        internal static String getRegrPolynomialBaseColumn(String colName, out int order)
        {
            if (!colName.StartsWith("_RegrPolynomial_")) { order = 1; return null; }
            String tmp = colName.Replace("_RegrPolynomial_", "");
            try
            {
                int k = tmp.IndexOf("_");
                order = int.Parse(tmp.Substring(0, k));
                tmp = tmp.Substring(k + 1);
            }
            catch { order = 1; return null; }
            return tmp;

        }
    }
    /// <summary>
    /// Fits y = ax² + bx + c over 0-based row positions; this name carries no extra number.
    /// </summary>
    public static class RegrParabolic
    {
        public static string getName(string baseColumnName)
        {
            return "_RegrParabolic_" + baseColumnName;
        }
        public static void addParabolicRegression(DataTable dt, string colName, LegendItem li)
        {
            string tmpBase = getRegrParabolicBaseColumn(colName);
            if (tmpBase == null) return;
            if (dt.Columns[tmpBase] == null)
                throw new Exception("Invalid Column Name:" + tmpBase);

            if (dt.Columns[colName] == null)
                dt.Columns.Add(colName, System.Type.GetType("System.Decimal"));
            // y = ax²+ bx + c
            // y = x2 * a + x * b + c
            List<Punct> pct = new List<Punct>();
            int ix = 0;
            foreach (DataRow dr in dt.Rows)
            {
                pct.Add(new Punct(ix++, Convert.ToDouble(dr[tmpBase])));
            }
            {
                Regression r = new Regression(pct);
                r.rezolva(Regression.RegresionType.Parabolic, 0);
                ix = 0;
                foreach (DataRow dr in dt.Rows)
                {
                    dr[colName] = FixDecimal.fix(pct[ix++].y_recalc);
                }
                li.hint = r.text;

            }
        }
        internal static String getRegrParabolicBaseColumn(String colName)
        {
            if (!colName.StartsWith("_RegrParabolic_")) return null;
            return colName.Replace("_RegrParabolic_", "");

        }
    }
    /// <summary>
    /// Fits y = 1/(mx + b) over 1-based row positions and writes the fitted value for each row.
    /// </summary>
    public static class RegrHyperbolic
    {
        public static string getName(string baseColumnName)
        {
            return "_RegrHyperbolic_" + baseColumnName;
        }
        public static void addHyperbolicRegression(DataTable dt, string colName, LegendItem li)
        {
            string tmpBase = getRegrHyperbolicBaseColumn(colName);
            if (tmpBase == null) return;
            if (dt.Columns[tmpBase] == null)
                throw new Exception("Invalid Column Name:" + tmpBase);

            if (dt.Columns[colName] == null)
                dt.Columns.Add(colName, System.Type.GetType("System.Decimal"));
            // y = 1 /(mx+b)
            List<Punct> pct = new List<Punct>();
            // x starts at 1, like the logarithmic and power-curve fits and unlike the 0-based
            // linear and parabolic ones.
            int ix = 1;
            foreach (DataRow dr in dt.Rows)
            {
                pct.Add(new Punct(ix++, Convert.ToDouble(dr[tmpBase])));
            }
            {
                Regression r = new Regression(pct);
                r.rezolva(Regression.RegresionType.Hyperbolic, 0);
                ix = 0;
                foreach (DataRow dr in dt.Rows)
                {
                    dr[colName] = FixDecimal.fix(pct[ix++].y_recalc);
                }
                // The fit's text replaces this legend item's hint.
                li.hint = r.text;

            }
        }
        /// <summary>
        /// A bare prefix yields an empty base, which isStatisticsField skips before trying random
        /// data.
        /// </summary>
        internal static String getRegrHyperbolicBaseColumn(String colName)
        {
            if (!colName.StartsWith("_RegrHyperbolic_")) return null;
            return colName.Replace("_RegrHyperbolic_", "");
        }
    }
}

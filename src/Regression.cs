/*
 * Fits one of seven models to the caller's Punct list by least squares, writing each point's
 * fitted y into its y_recalc and the equation into text. rezolva clears valid and text, then hands
 * off to one fit method. That method rewrites the model as a linear system where it needs to and
 * calls leastSquares, which builds and solves the normal equations. A fit sets valid only when it
 * gets coefficients, and rezolva then drops valid and text if any fitted value is NaN or infinite.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace ChartControl
{
    /// <summary>
    /// Fits a model to the points by least squares, writes each point's fitted value into
    /// y_recalc, and puts the equation with its coefficients in text.
    /// </summary>
    public class Regression
    {
        public enum RegresionType
        {
            Exponential,
            Linear,
            Logarithmic,
            PowerCurve,
            Polynomial,
            Parabolic,
            Hyperbolic
        }

        public bool valid;
        public string text = string.Empty;
        private List<Punct> points;

        public Regression(List<Punct> points)
        {
            this.points = points;
        }

        /// <summary>
        /// Fits the model. n is the base of the logarithm for Logarithmic and the order for
        /// Polynomial; the other models do not use it. valid is false where no fit can be made.
        /// </summary>
        public void rezolva(RegresionType type, int n)
        {
            // Resetting first means a failed fit reports valid false and an empty text even after
            // an earlier call succeeded.
            valid = false;
            text = string.Empty;
            switch (type)
            {
                case RegresionType.Exponential: fitExponential(); break;
                case RegresionType.Linear: fitLinear(); break;
                case RegresionType.Logarithmic: fitLogarithmic(n); break;
                case RegresionType.PowerCurve: fitPowerCurve(); break;
                case RegresionType.Polynomial: fitPolynomial(n); break;
                // Parabolic is the order 2 polynomial, so n is not used here.
                case RegresionType.Parabolic: fitPolynomial(2); break;
                case RegresionType.Hyperbolic: fitHyperbolic(); break;
            }
            // The solver can succeed while a fitted value is still not finite, e.g. a hyperbolic
            // fit where m*x + b is 0 at some point gives 1/0.
            foreach (Punct p in points)
            {
                if (double.IsNaN(p.y_recalc) || double.IsInfinity(p.y_recalc))
                    valid = false;
            }
            if (!valid)
                text = string.Empty;
        }

        // y = m*x + b
        private void fitLinear()
        {
            double[] c = leastSquares(delegate(int i) { return new double[] { 1, points[i].x }; }, delegate(int i) { return points[i].y; }, 2);
            if (c == null) return;
            foreach (Punct p in points) p.y_recalc = c[1] * p.x + c[0];
            // Example: points (0,1), (1,3), (2,5) give c = [1, 2] and the text ": y = 2*x + 1".
            text = ": y = " + num(c[1]) + "*x" + term(c[0]);
            valid = true;
        }

        // y = m*log_f(x) + b
        private void fitLogarithmic(int f)
        {
            // A base of 1 or less gives a log base of zero or below, and Math.Log needs x > 0.
            // Dividing by ln f turns the natural log into the base f log.
            if (f <= 1) return;
            foreach (Punct p in points) if (p.x <= 0) return;
            double lf = Math.Log(f);
            double[] c = leastSquares(delegate(int i) { return new double[] { 1, Math.Log(points[i].x) / lf }; }, delegate(int i) { return points[i].y; }, 2);
            if (c == null) return;
            foreach (Punct p in points) p.y_recalc = c[1] * Math.Log(p.x) / lf + c[0];
            text = ": y = " + num(c[1]) + "*log" + f + "(x)" + term(c[0]);
            valid = true;
        }

        // y = A*x^B, fitted as ln(y) = ln(A) + B*ln(x)
        private void fitPowerCurve()
        {
            // Both logs need positive values. The fit is linear in ln x, so c[0] is ln A and c[1]
            // is B.
            foreach (Punct p in points) if (p.x <= 0 || p.y <= 0) return;
            double[] c = leastSquares(delegate(int i) { return new double[] { 1, Math.Log(points[i].x) }; }, delegate(int i) { return Math.Log(points[i].y); }, 2);
            if (c == null) return;
            double a = Math.Exp(c[0]);
            foreach (Punct p in points) p.y_recalc = a * Math.Pow(p.x, c[1]);
            text = ": y = " + num(a) + "*x^" + num(c[1]);
            valid = true;
        }

        // y = 1/(m*x + b), fitted as 1/y = m*x + b
        private void fitHyperbolic()
        {
            // 1/y has no value at y = 0, so no fit is made.
            foreach (Punct p in points) if (p.y == 0) return;
            double[] c = leastSquares(delegate(int i) { return new double[] { 1, points[i].x }; }, delegate(int i) { return 1 / points[i].y; }, 2);
            if (c == null) return;
            foreach (Punct p in points) p.y_recalc = 1 / (c[1] * p.x + c[0]);
            text = ": y = 1/(" + num(c[1]) + "*x" + term(c[0]) + ")";
            valid = true;
        }

        // y = a_n*x^n + ... + a_1*x + a_0
        private void fitPolynomial(int order)
        {
            if (order < 1) return;
            // Row k holds x^0 … x^order, so c[i] is the coefficient of x^i.
            double[] c = leastSquares(delegate(int k)
            {
                double[] row = new double[order + 1];
                for (int i = 0; i <= order; i++) row[i] = Math.Pow(points[k].x, i);
                return row;
            }, delegate(int i) { return points[i].y; }, order + 1);
            if (c == null) return;
            foreach (Punct p in points)
            {
                p.y_recalc = 0;
                for (int i = 0; i <= order; i++) p.y_recalc += c[i] * Math.Pow(p.x, i);
            }
            // The highest power comes first. For order 2 with c = [1, -3, 2] the text is ": y =
            // 2*x^2 - 3*x + 1".
            text = ": y = " + num(c[order]) + power(order);
            for (int i = order - 1; i >= 0; i--) text += term(c[i]) + power(i);
            valid = true;
        }

        // y = A + B*e^(C*x). For a given C, A and B are a linear fit; C is the one whose fit
        // leaves the least squared error, searched around the estimate from the running
        // integral of y (y - y0 = a*(x - x0) + C*integral of y).
        private void fitExponential()
        {
            // The three unknowns A, B and C need at least three points.
            if (points.Count < 3) return;
            double s = 0;
            List<Punct> integral = new List<Punct>();
            for (int i = 0; i < points.Count; i++)
            {
                // Trapezoid rule: s adds the area under y between consecutive points, starting at
                // 0 at the first point.
                if (i > 0) s += (points[i].y + points[i - 1].y) * (points[i].x - points[i - 1].x) / 2;
                integral.Add(new Punct(points[i].x - points[0].x, s));
            }
            // y - y0 is regressed on x - x0 and on the running integral, so estimate[1] is the
            // estimate of C. With C at 0 the search interval below would be empty.
            double[] estimate = leastSquares(delegate(int i) { return new double[] { integral[i].x, integral[i].y }; }, delegate(int i) { return points[i].y - points[0].y; }, 2);
            if (estimate == null || estimate[1] == 0) return;
            // The interval runs from 0 to 2C (from 2C to 0 when C is negative). Each of the 200
            // golden section steps keeps about 0.618 of its width.
            double lo = estimate[1] - Math.Abs(estimate[1]), hi = estimate[1] + Math.Abs(estimate[1]);
            double golden = (Math.Sqrt(5) - 1) / 2;
            for (int i = 0; i < 200; i++)
            {
                double c1 = hi - golden * (hi - lo), c2 = lo + golden * (hi - lo);
                // The side whose probe leaves less squared error is kept.
                if (exponentialError(c1) < exponentialError(c2)) hi = c2; else lo = c1;
            }
            double c = (lo + hi) / 2;
            double[] ab = exponentialFit(c);
            if (ab == null) return;
            foreach (Punct p in points) p.y_recalc = ab[0] + ab[1] * Math.Exp(c * p.x);
            text = ": y = " + num(ab[0]) + term(ab[1]) + "*e^(" + num(c) + "*x)";
            valid = true;
        }
        private double[] exponentialFit(double c)
        {
            return leastSquares(delegate(int i) { return new double[] { 1, Math.Exp(c * points[i].x) }; }, delegate(int i) { return points[i].y; }, 2);
        }
        private double exponentialError(double c)
        {
            double[] ab = exponentialFit(c);
            // A singular fit counts as the largest error, so the search moves away from that C.
            if (ab == null) return double.MaxValue;
            double error = 0;
            foreach (Punct p in points)
            {
                double d = ab[0] + ab[1] * Math.Exp(c * p.x) - p.y;
                error += d * d;
            }
            return double.IsNaN(error) ? double.MaxValue : error;
        }

        /// <summary>
        /// The coefficients that minimise the squared error of sum(c[i]*row(k)[i]) against
        /// value(k) over the points k: the normal equations solved by Gauss elimination. Null when there are
        /// fewer points than coefficients or the system is singular.
        /// </summary>
        private double[] leastSquares(Func<int, double[]> row, Func<int, double> value, int size)
        {
            // With fewer points than coefficients the normal equations are singular.
            if (points.Count < size) return null;
            double[,] m = new double[size, size + 1];
            for (int k = 0; k < points.Count; k++)
            {
                double[] r = row(k);
                double v = value(k);
                for (int i = 0; i < size; i++)
                {
                    // This builds the augmented matrix [AᵀA | Aᵀv] one point at a time.
                    for (int j = 0; j < size; j++) m[i, j] += r[i] * r[j];
                    m[i, size] += r[i] * v;
                }
            }
            // The zero pivot threshold is relative to the largest diagonal entry, so it follows
            // the size of the data.
            double scale = 0;
            for (int i = 0; i < size; i++) scale = Math.Max(scale, Math.Abs(m[i, i]));
            for (int col = 0; col < size; col++)
            {
                int pivot = col;
                // Partial pivoting uses the row with the largest entry in this column.
                for (int i = col + 1; i < size; i++) if (Math.Abs(m[i, col]) > Math.Abs(m[pivot, col])) pivot = i;
                if (Math.Abs(m[pivot, col]) <= scale * 1e-12 || double.IsNaN(m[pivot, col])) return null;
                for (int j = 0; j <= size; j++) { double t = m[col, j]; m[col, j] = m[pivot, j]; m[pivot, j] = t; }
                // Gauss–Jordan elimination clears the column in every other row, so the matrix
                // ends diagonal and each coefficient is a single division.
                for (int i = 0; i < size; i++)
                {
                    if (i == col) continue;
                    double f = m[i, col] / m[col, col];
                    for (int j = col; j <= size; j++) m[i, j] -= f * m[col, j];
                }
            }
            double[] c = new double[size];
            for (int i = 0; i < size; i++) c[i] = m[i, size] / m[i, i];
            return c;
        }

        private static string num(double d)
        {
            // Invariant culture keeps '.' as the decimal point, with at most four decimals; e.g.
            // 2.50000 gives "2.5" and 1.23456 gives "1.2346".
            return d.ToString("0.####", CultureInfo.InvariantCulture);
        }
        private static string term(double d)
        {
            // The sign becomes the separator, so -3 gives " - 3" rather than " + -3".
            return (d < 0 ? " - " : " + ") + num(Math.Abs(d));
        }
        private static string power(int i)
        {
            // The x^0 term gets no suffix, and x^1 is written as "*x".
            return i == 0 ? "" : i == 1 ? "*x" : "*x^" + i;
        }
    }
}

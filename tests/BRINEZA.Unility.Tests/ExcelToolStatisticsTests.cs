/*
 * Checks ExcelTool's statistics and curve fits against small hand-worked data sets. An exact
 * comparison shows where the helper rounds its own result. Near also checks the order in which
 * coefficients come back.
 */
using System.Collections;

namespace BRINEZA.Unility.Tests
{
    public class ExcelToolStatisticsTests
    {
        /// <summary>
        /// Lengths must match, then each coefficient must agree to six decimal places.
        /// </summary>
        private static void Near(double[] expected, double[] actual)
        {
            Assert.Equal(expected.Length, actual.Length);
            for (int i = 0; i < expected.Length; i++) { Assert.Equal(expected[i], actual[i], 6); }
        }

        [Fact]
        public void SummaryStatistics()
        {
            Assert.Equal(Math.Sqrt(12.5), ExcelTool.RootMeanSquare(new double[] { 3, 4 }), 12);
            Assert.Equal(3 / 1.75, ExcelTool.HarmonicMean(new double[] { 1, 2, 4 }), 12);
            Assert.Equal(2, ExcelTool.GeometricMean(new double[] { 1, 2, 4 }), 12);
            // 5/3 is 1.666…, so the exact 1.67 shows the mean is rounded to two decimals.
            Assert.Equal(1.67, ExcelTool.ArithmeticMean(new double[] { 1, 2, 2 }));
            Assert.Equal(2, ExcelTool.Median(new double[] { 3, 1, 2 }));
            Assert.Equal(2.5, ExcelTool.Median(new double[] { 4, 1, 3, 2 }));
            // Sorted, the values start 29, 38, 39; rank (10 − 1) × 0.2 = 1.8 falls between 38 and
            // 39, giving 38 + 0.8 × 1 = 38.8.
            Assert.Equal(38.8, ExcelTool.PERCENTILE(new ArrayList { 51, 39, 46, 38, 29, 48, 40, 53, 56, 55 }, 0.2));
            Assert.Equal(56, ExcelTool.PERCENTILE(new ArrayList { 51, 39, 56 }, 1));
            Assert.Equal(7, ExcelTool.PERCENTILE(new ArrayList { 7 }, 0.5));
            Assert.Equal(1, ExcelTool.LN(Math.E));
            // The exact 2.718282 shows rounding to six decimals.
            Assert.Equal(2.718282, ExcelTool.EXP(1));
        }

        [Fact]
        public void LinearFits()
        {
            double[] x = { 1, 2, 3, 4 };
            double[] y = { 3, 5, 7, 9 };
            Assert.Equal(2, ExcelTool.SLOPE(y, x), 12);
            Assert.Equal(1, ExcelTool.INTERCEPT(y, x));
            // y = 2x + 1 comes back as intercept, then slope.
            Near(new double[] { 1, 2 }, ExcelTool.Linear(y, x));
            Near(new double[] { 2 }, ExcelTool.LinearInterceptZero(new double[] { 2, 4 }, new double[] { 1, 2 }));
            // Assert.Throws needs exactly Exception, not a subclass.
            Assert.Throws<Exception>(() => ExcelTool.LinearInterceptZero(new double[] { 1, 2 }, new double[] { 0, 0 }));
            Assert.Equal(1, ExcelTool.PEARSON(x, y), 12);
            // Deviations from the mean 2 are (−1, 0, 1) and (−1, 1, 0), with a product sum of 1
            // and squared sums of 2 each, so the coefficient is 0.5 and the expected 0.25 is its
            // square.
            Assert.Equal(0.25, ExcelTool.PEARSON(new double[] { 1, 2, 3 }, new double[] { 1, 3, 2 }), 12);
        }

        [Fact]
        public void CurveFits()
        {
            // For y = x² over −1, 0, 1, coefficients come lowest power first.
            Near(new double[] { 0, 0, 1 }, ExcelTool.TowTimesCurve(new double[] { 1, 0, 1 }, new double[] { -1, 0, 1 }));
            Near(new double[] { 0, 0, 0, 1 }, ExcelTool.Polyfit(new double[] { 0, 1, 8, 27, 64 }, new double[] { 0, 1, 2, 3, 4 }, 3));
            // With y first and x second, ln x is 0, 1, 2, so y = 1 + 2·ln x.
            Near(new double[] { 1, 2 }, ExcelTool.LOGEST(new double[] { 1, 3, 5 }, new double[] { 1, Math.E, Math.E * Math.E }));
            // x contains 0, whose logarithm is undefined.
            Assert.Throws<Exception>(() => ExcelTool.LOGEST(new double[] { 1, 2 }, new double[] { 1, 0 }));
            Near(new double[] { 3, 2 }, ExcelTool.PowEST(new double[] { 3, 12, 27 }, new double[] { 1, 2, 3 }));
            // y = 2·e^(0.5x), returned as factor, then rate.
            Near(new double[] { 2, 0.5 }, ExcelTool.IndexEST(new double[] { 2, 2 * Math.Exp(0.5), 2 * Math.E }, new double[] { 0, 1, 2 }));
        }
    }
}

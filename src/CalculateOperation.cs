/*
 * Static helpers for weight-based percentage calculations, each rounding its result by formatting
 * it to a fixed number of decimals and parsing it back. The helpers that divide by SampleWeight
 * set strMsg and return 0 when it is zero instead of dividing.
 */
using System;
using System.Linq;

namespace ZenveRex
{
    public class CalculateOperation
    {
        /// <summary>
        /// 计算内水
        /// </summary>
        /// <param name="AddSampleWeight">加入样品重量</param>
        /// <param name="SampleWeight">称出样品重量</param>
        public static double CalculateMt(double AddSampleWeight, double SampleWeight, double[] DryingWeight, ref string strMsg)
        {
            if (SampleWeight == 0)
            {
                strMsg = "不能除以0";
                return 0;
            }
            // Uses the smallest drying weight: with AddSampleWeight 10.5, drying weights 10.2 and
            // 10.1 and SampleWeight 1, the result is (10.5 - 10.1) / 1 * 100 = 40.00. An empty
            // DryingWeight array makes Min throw.
            return Convert.ToDouble(((AddSampleWeight - DryingWeight.Min()) / SampleWeight * 100).ToString("0.00"));
        }
        /// <summary>
        /// 计算失重试
        /// </summary>
        /// <param name="AddSampleWeight">加入样品重量</param>
        public static double CalculateDecrement(double AddSampleWeight, double[] BurningWeight)
        {
            // Returns the plain weight difference to four decimals, with no division by a sample
            // weight.
            return Convert.ToDouble((AddSampleWeight - BurningWeight[0]).ToString("0.0000"));
        }
        /// <summary>
        /// 计算灰分
        /// </summary>
        /// <param name="AddSampleWeight">加入样品重量</param>
        /// <param name="SampleWeight">称出样品重量</param>
        public static double CalculateAad(double AddSampleWeight, double SampleWeight, double[] BurningWeight, ref string strMsg)
        {
            if (SampleWeight == 0)
            {
                strMsg = "不能除以0";
                return 0;
            }
            // Takes the first nonzero value among burning weights at index 2, then index 1, and
            // falls back to index 0; for weights 5.0, 4.8 and 0 the value 4.8 is used. The array
            // needs at least three elements.
            double burningValue = BurningWeight[0];
            if (BurningWeight[2] != 0)
                burningValue = BurningWeight[2];
            else
            {
                if (BurningWeight[1] != 0)
                    burningValue = BurningWeight[1];
            }
            return Convert.ToDouble(((AddSampleWeight - burningValue) / SampleWeight * 100).ToString("0.00"));
        }

        /// <summary>不考虑其他项算出VR</summary>
        public static double CalculateVr(double AddSampleWeight, double SampleWeight, double[] BurningWeight, ref string strMsg)
        {
            if (SampleWeight == 0)
            {
                strMsg = "不能除以0";
                return 0;
            }
            return Convert.ToDouble(((AddSampleWeight - BurningWeight[0]) / SampleWeight * 100).ToString("0.00"));
        }

        /// <summary>
        /// 计算干燥基挥发份VR-MAD
        /// </summary>
        /// <param name="VR">挥发份(%)</param>
        /// <param name="MAD">内水</param>
        public static double CalculateVad(double VR, double MAD)
        {
            return Convert.ToDouble((VR - MAD).ToString("0.00"));
        }

        /// <summary>
        /// Round to four and two decimals respectively, using the same format-and-parse approach as
        /// the calculations above.
        /// </summary>
        public static double GetShowDoubleValueN4(double db)
        {
            return Convert.ToDouble(db.ToString("0.0000"));
        }
        public static double GetShowDoubleValueN2(double db)
        {
            return Convert.ToDouble(db.ToString("0.00"));
        }
    }
}

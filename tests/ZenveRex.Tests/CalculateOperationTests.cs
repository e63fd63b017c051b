/*
 * Checks the results and rounding helpers of CalculateOperation on fixed weights, and checks that
 * a zero sample weight gives 0 together with the division message.
 */
using Xunit;

namespace ZenveRex.Tests
{
    public class CalculateOperationTests
    {
        [Fact]
        public void ResultsAreComputedAndRounded()
        {
            string strMsg = "";
            // 30.00 matches (10.5 - 10.2) / 1.0 × 100, the loss to the last weight. Likewise,
            // 40.00 below uses 10.1 when the third weight is 0.
            Assert.Equal(30.00, CalculateOperation.CalculateMt(10.5, 1.0, new[] { 10.3, 10.2 }, ref strMsg));
            // The precision argument compares to four places, which absorbs the floating error of
            // 10.5 - 10.2. Here 0.3 matches the first weight, where 9.0 would give 1.5.
            Assert.Equal(0.3, CalculateOperation.CalculateDecrement(10.5, new[] { 10.2, 9.0 }), 4);
            // The third burning weight wins over the second, the second over the first.
            Assert.Equal(50.00, CalculateOperation.CalculateAad(10.5, 1.0, new[] { 10.2, 10.1, 10.0 }, ref strMsg));
            Assert.Equal(40.00, CalculateOperation.CalculateAad(10.5, 1.0, new[] { 10.2, 10.1, 0 }, ref strMsg));
            Assert.Equal(30.00, CalculateOperation.CalculateVr(10.5, 1.0, new[] { 10.2 }, ref strMsg));
            Assert.Equal(25.5, CalculateOperation.CalculateVad(30.75, 5.25));
            Assert.Equal(3.1416, CalculateOperation.GetShowDoubleValueN4(3.14159));
            Assert.Equal(3.14, CalculateOperation.GetShowDoubleValueN2(3.14159));
            Assert.Equal("", strMsg);
        }

        [Fact]
        public void ZeroSampleWeightGivesMessage()
        {
            string strMsg = "";
            Assert.Equal(0, CalculateOperation.CalculateMt(10.5, 0, new[] { 10.2 }, ref strMsg));
            Assert.Equal("不能除以0", strMsg);
            strMsg = "";
            Assert.Equal(0, CalculateOperation.CalculateAad(10.5, 0, new[] { 10.2, 0, 0 }, ref strMsg));
            Assert.Equal("不能除以0", strMsg);
            strMsg = "";
            Assert.Equal(0, CalculateOperation.CalculateVr(10.5, 0, new[] { 10.2 }, ref strMsg));
            Assert.Equal("不能除以0", strMsg);
        }
    }
}

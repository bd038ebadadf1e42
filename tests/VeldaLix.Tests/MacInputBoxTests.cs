/*
 * Checks MacInputBox.MacCheck and ErrCheck. Both take the address by ref and return an empty
 * string when it passes or a message when it fails. Either may replace the address with a range
 * limit from Settings.
 */
using VeldaLix.Models;
using VeldaLix.Properties;
using Xunit;

namespace VeldaLix.Tests
{
    /// <summary>
    /// The MAC range checks ProcItem.MacWriteTimer runs before and after the input box.
    /// </summary>
    public class MacInputBoxTests
    {
        [Fact]
        public void MacCheckRaisesALowAddressToTheMinimumAndRefusesAHighOne()
        {
            // The low address falls below MacMin, and the high one above MacMax.
            string inRange = "00-0A-45-12-34-56", low = "00-0A-44-FF-FF-FF", high = "00-0A-46-00-00-00";

            Assert.Equal(string.Empty, MacInputBox.MacCheck(ref inRange));
            Assert.Equal("00-0A-45-12-34-56", inRange);
            Assert.Equal(string.Empty, MacInputBox.MacCheck(ref low));
            Assert.Equal(Settings.Default.MacMin, low);
            Assert.NotEqual(string.Empty, MacInputBox.MacCheck(ref high));
            Assert.Equal(Settings.Default.MacMax, high);
        }

        [Fact]
        public void ErrCheckRefusesAnAddressOutsideTheRangeOnEitherSide()
        {
            string inRange = Settings.Default.MacMin, low = "00-0A-44-FF-FF-FF", high = "00-0A-46-00-00-00";

            Assert.Equal(string.Empty, MacInputBox.ErrCheck(ref inRange));
            Assert.NotEqual(string.Empty, MacInputBox.ErrCheck(ref low));
            // ErrCheck replaces a low address with MacMax, where MacCheck raises it to MacMin.
            Assert.Equal(Settings.Default.MacMax, low);
            Assert.NotEqual(string.Empty, MacInputBox.ErrCheck(ref high));
        }
    }
}

/*
 * Checks the Module.Instance helpers that convert prices, dates and device seconds, and that cut
 * the data out of a received reply, all with the invariant culture.
 */
using System;
using System.Globalization;
using System.Threading;
using Xunit;

namespace EleCasRegCom.Tests
{
    public class ModuleTests
    {
        [Fact]
        public void PriceAndDateHelpers()
        {
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            var nf = CultureInfo.InvariantCulture.NumberFormat;
            Module m = Module.Instance;
            // The device text "1250" is read as 12.50. With true, "150" is taken as whole units
            // and gives 150.00, and text that is not a number is passed through.
            Assert.Equal("12.50", m.FormatPrice("1250", nf));
            Assert.Equal("150.00", m.FormatPrice("150", nf, true));
            Assert.Equal("n/a", m.FormatPrice("n/a", nf));
            // Turns the grid price back into the device's "1250".
            Assert.Equal("1250", m.FormatPriceGridToEcr("12.50", nf));
            var when = new DateTime(2024, 3, 5, 14, 7, 9);
            // Day, then month, then year.
            Assert.Equal("05/03/2024", m.FormatDate(when));
            Assert.Equal("05/03/2024 14:07:09", m.FormatDateTime(when));
            // The device counts seconds from 1 January 2000.
            Assert.Equal(new DateTime(2000, 1, 2, 0, 0, 30), m.GetDateTimeFromSpan(86430));
        }

        [Fact]
        public void GetDataFromReceivedArray()
        {
            // 02 N cmd data ck: the N-1 bytes after the command byte.
            byte[] reply = { 0x02, 0x07, 0x01, 14, 30, 0, 5, 3, 24, 0x00, 0x54 };
            // N is 0x07, so the six bytes after the command byte 0x01 are returned.
            Assert.Equal(new byte[] { 14, 30, 0, 5, 3, 24 }, Module.Instance.GetDataFromReceivedArray(reply));
            // Otherwise a little-endian 16-bit length at 1..2 and the data from index 4.
            byte[] longReply = { 0x01, 0x06, 0x00, 0x13, 1, 2, 3, 4, 0, 0 };
            // The first byte is not 0x02, so the second layout applies.
            Assert.Equal(new byte[] { 1, 2, 3, 4 }, Module.Instance.GetDataFromReceivedArray(longReply));
        }
    }
}

/*
 * Checks the EAN-8 check digit and BarcodeConversion. A non-digit gives -1, seven digits get the
 * check digit appended, and a 13-digit code is returned as it is.
 */
using Xunit;

namespace EleCasRegCom.Tests
{
    public class EANCheckerTests
    {
        [Fact]
        public void Ean8CheckDigit()
        {
            // 9·3+6+3·3+8+5·3+0+7·3 = 86, so the check digit is 4.
            Assert.Equal(4, EANChecker.ChecksumEAN8("9638507"));
            // 1·3+2+3·3+4+5·3+6+7·3 = 60, a multiple of ten, so the check digit is 0.
            Assert.Equal(0, EANChecker.ChecksumEAN8("1234567"));
            Assert.Equal(-1, EANChecker.ChecksumEAN8("12a4567"));
            Assert.Equal("96385074", EANChecker.BarcodeConversion("9638507"));
            Assert.Equal("8600000000017", EANChecker.BarcodeConversion("8600000000017"));
        }
    }
}

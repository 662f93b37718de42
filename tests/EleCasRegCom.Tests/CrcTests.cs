using EleCasRegCom;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace EleCasRegCom.Tests
{
    public class CrcTests
    {
        [Fact]
        public void LineCrcMatchesFixedFrames()
        {
            var crc = new CRCalculator(CRCalculator.CRCType.CRC_16);
            foreach (var frame in new[] { Commands.ReadConfiguration, Commands.ReadRF, Commands.ECRreg, Commands.ibfmChar, Commands.ibfmNum, Commands.pib })
            {
                Assert.True(crc.CheckCRC(frame));
                var body = new byte[frame.Length - 2];
                System.Array.Copy(frame, body, body.Length);
                Assert.Equal(frame, crc.BuildCRC(body));
            }
        }
    }
}

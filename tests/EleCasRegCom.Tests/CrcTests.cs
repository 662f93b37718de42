/*
 * Checks both frame checksums: the CRC_16 on line-protocol commands and the two-byte sum on GP100
 * commands. Each fixed frame must verify as stored, and rebuilding its checksum must give the same
 * bytes. A frame with one flipped bit must fail verification.
 */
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
                // The last two bytes of each fixed frame are the CRC. BuildCRC on the remaining
                // body must append exactly those bytes.
                var body = new byte[frame.Length - 2];
                System.Array.Copy(frame, body, body.Length);
                Assert.Equal(frame, crc.BuildCRC(body));
            }
        }

        [Fact]
        public void Gp100SumMatchesCommandBytes()
        {
            // Every public field of CommandBytes is read as a static byte array, so a new command
            // there is checked automatically.
            foreach (var field in typeof(EleCasRegCom.GP100.CommandBytes).GetFields())
            {
                var frame = (byte[])field.GetValue(null);
                Assert.True(CRCalculator.CheckGp100CRC(frame), field.Name);
                // Communication sums while byte 0 and the last two are still 0.
                var blank = (byte[])frame.Clone();
                blank[0] = 0; blank[frame.Length - 2] = 0; blank[frame.Length - 1] = 0;
                Assert.Equal(new[] { frame[frame.Length - 2], frame[frame.Length - 1] }, CRCalculator.GetGP100CRC(blank));
            }
        }

        [Fact]
        public void CorruptedFramesAreRefused()
        {
            var line = (byte[])Commands.ReadConfiguration.Clone();
            // Flipping the lowest bit of byte 2 must make the check fail for both kinds of frame.
            line[2] ^= 0x01;
            Assert.False(new CRCalculator(CRCalculator.CRCType.CRC_16).CheckCRC(line));
            var gp = (byte[])EleCasRegCom.GP100.CommandBytes.TIME_READ.Clone();
            gp[2] ^= 0x01;
            Assert.False(CRCalculator.CheckGp100CRC(gp));
        }
    }
}

using System;

namespace EleCasRegCom
{
    /// <summary>
    /// Check bytes of both protocols. A line-protocol frame is LF, text, CR, then the CRC-16
    /// (polynomial 0x8001, initial value 0) of the bytes after the LF up to and including the CR,
    /// high byte first. A GP100 frame ends with the 16-bit sum of its bytes from index 1 up to the
    /// two check bytes, high byte first.
    /// </summary>
    public class CRCalculator
    {
        public enum CRCType
        {
            CRC_16,
            CRC16,
            CRC16_IBM,
            CRC8
        }

        private CRCType type;

        public CRCalculator(CRCType type)
        {
            this.type = type;
        }

        private static ushort Compute(byte[] data, int start, int end)
        {
            ushort crc = 0;
            for (int i = start; i < end; i++)
            {
                crc ^= (ushort)(data[i] << 8);
                for (int bit = 0; bit < 8; bit++)
                    crc = (crc & 0x8000) != 0 ? (ushort)((crc << 1) ^ 0x8001) : (ushort)(crc << 1);
            }
            return crc;
        }

        /// <summary>
        /// Returns the frame (LF … CR) with its two check bytes appended.
        /// </summary>
        public byte[] BuildCRC(byte[] frame)
        {
            ushort crc = Compute(frame, 1, frame.Length);
            byte[] result = new byte[frame.Length + 2];
            Array.Copy(frame, result, frame.Length);
            result[frame.Length] = (byte)(crc >> 8);
            result[frame.Length + 1] = (byte)crc;
            return result;
        }

        /// <summary>
        /// Checks a received frame: LF … CR followed by its two check bytes.
        /// </summary>
        public bool CheckCRC(byte[] frame)
        {
            if (frame == null || frame.Length < 4)
                return false;
            int cr = Array.IndexOf(frame, (byte)0x0D, 1);
            if (cr < 0 || cr + 2 >= frame.Length)
                return false;
            ushort crc = Compute(frame, 1, cr + 1);
            return frame[cr + 1] == (byte)(crc >> 8) && frame[cr + 2] == (byte)crc;
        }

        private static int Gp100Sum(byte[] frame)
        {
            int sum = 0;
            for (int i = 1; i < frame.Length - 2; i++)
                sum += frame[i];
            return sum & 0xFFFF;
        }

        public static byte[] GetGP100CRC(byte[] frame)
        {
            int sum = Gp100Sum(frame);
            return new byte[] { (byte)(sum >> 8), (byte)sum };
        }

        public static bool CheckGp100CRC(byte[] frame)
        {
            if (frame == null || frame.Length < 4)
                return false;
            int sum = Gp100Sum(frame);
            return frame[frame.Length - 2] == (byte)(sum >> 8) && frame[frame.Length - 1] == (byte)sum;
        }
    }
}

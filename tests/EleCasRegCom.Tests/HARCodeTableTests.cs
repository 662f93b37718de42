using System.Linq;
using Xunit;

namespace EleCasRegCom.Tests
{
    public class HARCodeTableTests
    {
        private const string Azbuka = "АБВГДЂЕЖЗИЈКЛЉМНЊОПРСТЋУФХЦЧЏШ";

        [Fact]
        public void LineProtocolLatinAndCyrillic()
        {
            // The device reuses [ \ ] ^ _ for Ć Č Đ Š Ž, and ` a..} for the capitals А..Џ in the
            // old Cyrillic order (the letters of Russian first, then Ђ Љ Њ Ћ Џ).
            Assert.Equal("[\\]^_ 1", HARCodeTable.DecodeToType("ĆČĐŠŽ 1", CodeType.SerbianLatin));
            Assert.Equal("ĆČĐŠŽ 1", HARCodeTable.EncodeToType("[\\]^_ 1", CodeType.SerbianLatin));
            const string order = "АБВГДЕЖЗИЈКЛМНОПРСТУФХЦЧШЂЉЊЋЏ";
            string device = new string(Enumerable.Range(96, 30).Select(i => (char)i).ToArray());
            Assert.Equal(device + " 1", HARCodeTable.DecodeToType(order + " 1", CodeType.SerbianCyrillic));
            Assert.Equal(order + " 1", HARCodeTable.EncodeToType(device + " 1", CodeType.SerbianCyrillic));
        }

        [Fact]
        public void Gp100LatinAndCyrillic()
        {
            // Capitals from 128 and small letters from 158 in alphabet order, then Ć Č Đ Ž Š ć č đ ž š.
            string text = Azbuka + Azbuka.ToLower() + "ĆČĐŽŠćčđžš A1";
            byte[] device = Enumerable.Range(128, 70).Select(i => (byte)i).Concat(new byte[] { 32, 65, 49 }).ToArray();
            Assert.Equal(device, HARCodeTable.DecodeGp100Bytes(text));
            Assert.Equal(text, HARCodeTable.EncodeGp100Bytes(device));
        }
    }
}

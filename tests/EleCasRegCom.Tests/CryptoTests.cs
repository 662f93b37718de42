/*
 * Checks that Crypto's string encryption round-trips with a password and without one, gives
 * Base64, and is deterministic. It also checks that MD5ToHex gives uppercase hex.
 */
using Xunit;

namespace EleCasRegCom.Tests
{
    public class CryptoTests
    {
        [Fact]
        public void EncryptDecryptAndMd5()
        {
            string secret = Crypto.EncryptString("Data Source=kasa;", "lozinka");
            Assert.True(Crypto.IsBase64String(secret));
            Assert.NotEqual("Data Source=kasa;", secret);
            // Encrypting the same text with the same password twice gives the same output.
            Assert.Equal(secret, Crypto.EncryptString("Data Source=kasa;", "lozinka"));
            Assert.Equal("Data Source=kasa;", Crypto.DecryptString(secret, "lozinka"));
            // The one-argument overloads round-trip non-ASCII text too.
            Assert.Equal("Šifra", Crypto.DecryptString(Crypto.EncryptString("Šifra")));
            // RFC 1321 test vector.
            Assert.Equal("900150983CD24FB0D6963F7D28E17F72", Crypto.MD5ToHex("abc"));
        }
    }
}

/*
 * Computes the EAN-8 check digit from the first seven digits of a code and appends it to
 * seven-character article codes, leaving codes of any other length as they are.
 */
namespace EleCasRegCom
{
    public class EANChecker
    {
        // data = write number without check number at the end
        public static int ChecksumEAN8(string data)
        {
            // An eighth character is accepted but left out of the sum below, so a full eight-digit
            // code yields the digit computed from its first seven.
            if (data.Length != 7 && data.Length != 8) return -1;

            // check if all chars are numeric
            for (int i = 0; i < data.Length; i++)
            {
                if (data[i] < '0' || data[i] > '9') return -1;
            }

            int sum = 0;
            // Even indexes weigh 3 and odd ones 1: for 5512345 the sum is 15+5+3+2+9+4+15 = 53.
            for (int i = 6; i >= 0; i--)
            {
                byte n = (byte)(data[i] - '0');
                if ((i & 1) == 1) // odd
                    sum += n;        //    n*1
                else // even
                    sum += n * 3;    //    n*3
            }

            int mod = sum % 10;
            // 53 mod 10 is 3, giving 7; a sum that is a multiple of ten gives 0 rather than 10.
            return (mod == 0 ? 0 : 10 - mod);
        }
        public static string BarcodeConversion(string data)
        {
            string barcodeArticle = data;

            if (data.Length == 7)
            {
                int checksum = ChecksumEAN8(data);
                barcodeArticle = data + checksum.ToString();
            }
            return barcodeArticle;
        }
    }
}

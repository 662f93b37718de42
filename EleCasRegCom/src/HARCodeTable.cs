/*
 * Converts text between a device's single-byte letter codes and Unicode strings, for Serbian
 * Cyrillic and Serbian Latin. Each method walks its input one byte or char at a time through a
 * switch table, writes one output byte per unit read, and copies unlisted values before a final
 * code-page decode. The TypeB and Type pairs use a 7-bit scheme: ASCII 91..95 represent Latin
 * capitals with diacritics and 96..125 Cyrillic capitals, and CodeType picks code page 1251 or
 * 1250. The Gp100 pair uses an 8-bit scheme with Cyrillic at 128..187 and Latin at 188..197, and
 * picks the code page per byte so one buffer can mix both scripts. Nothing is shared between
 * calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace EleCasRegCom
{
    /// <summary>
    /// Holds only static conversion methods and no fields, so no call depends on an earlier one and
    /// none needs an instance.
    /// </summary>
    public class HARCodeTable
    {
        /// <summary>
        /// Empty constructor; an instance carries no data, and every conversion below is static.
        /// </summary>
        public HARCodeTable() { }

        /// <summary>
        /// Turns a buffer of 7-bit device codes into a display string. For SerbianCyrillic each
        /// byte is remapped to its code page 1251 position and the buffer is decoded as 1251; for
        /// SerbianLatin only bytes 91..95 are remapped and the buffer is decoded as 1250. Any other
        /// CodeType returns an empty string without reading the array. A null array therefore
        /// throws only in the two script branches, and the caller's array is never written to.
        /// </summary>
        public static string EncodeToTypeB(byte[] array, CodeType type)
        {

            if (type == CodeType.SerbianCyrillic)
            {
                // Separate output buffer of the same length, so index i in the result always
                // corresponds to index i in the input.
                byte[] cyrillic = new byte[array.Length];
                for (int i = 0; i < array.Length; i++) {
                    switch (array[i]) { // конвертовање почетних латинских слова у ЋИРИЛИЧНА
                        // The upper input range 224..248 is shifted down by 32 onto 192..216, the
                        // 1251 capitals; e.g. 224 becomes 192, which code page 1251 reads as А.
                        // Input 233 has no case and is copied.
                        case 224: // А
                            cyrillic[i] = 192;
                            break;
                        case 225: // Б
                            cyrillic[i] = 193;
                            break;
                        case 226: // В
                            cyrillic[i] = 194;
                            break;
                        case 227: // Г
                            cyrillic[i] = 195;
                            break;
                        case 228: // Д
                            cyrillic[i] = 196;
                            break;
                        case 229: // Е
                            cyrillic[i] = 197;
                            break;
                        case 230: // Ж
                            cyrillic[i] = 198;
                            break;
                        case 231: // З
                            cyrillic[i] = 199;
                            break;
                        case 232: // И
                            cyrillic[i] = 200;
                            break;
                        // Ј sits outside the contiguous 1251 capital block at 163, so input 188 is
                        // mapped there instead of following the minus-32 shift.
                        case 188: // Ј
                            cyrillic[i] = 163;
                            break;
                        case 234: // К
                            cyrillic[i] = 202;
                            break;
                        case 235: // Л
                            cyrillic[i] = 203;
                            break;
                        case 236: // М
                            cyrillic[i] = 204;
                            break;
                        case 237: // Н
                            cyrillic[i] = 205;
                            break;
                        case 238: // О
                            cyrillic[i] = 206;
                            break;
                        case 239: // П
                            cyrillic[i] = 207;
                            break;
                        case 240: // Р
                            cyrillic[i] = 208;
                            break;
                        case 241: // С
                            cyrillic[i] = 209;
                            break;
                        case 242: // Т
                            cyrillic[i] = 210;
                            break;
                        case 243: // У
                            cyrillic[i] = 211;
                            break;
                        case 244: // Ф
                            cyrillic[i] = 212;
                            break;
                        case 245: // Х
                            cyrillic[i] = 213;
                            break;
                        case 246: // Ц
                            cyrillic[i] = 214;
                            break;
                        case 247: // Ч
                            cyrillic[i] = 215;
                            break;
                        case 248: // Ш
                            cyrillic[i] = 216;
                            break;
                        // The Serbian-only capitals Ђ Љ Њ Ћ Џ come from 144..159 and each lands 16
                        // lower, on the scattered 1251 positions 128..143.
                        case 144: // Ђ
                            cyrillic[i] = 128;
                            break;
                        case 154: // Љ
                            cyrillic[i] = 138;
                            break;
                        case 156: // Њ
                            cyrillic[i] = 140;
                            break;
                        case 158: // Ћ
                            cyrillic[i] = 142;
                            break;
                        case 159: // Џ
                            cyrillic[i] = 143;
                            break;
                        // Second input range 96..125, the ASCII chars from the backtick to the
                        // closing brace. It maps onto the same 1251 capital bytes as 224..248, so
                        // these codes also render as capitals; e.g. 97 (ASCII 'a') becomes 193,
                        // read as Б, exactly as 225 does. DecodeToTypeB produces this range, so
                        // the two methods invert each other on it.
                        case 96: // а
                            cyrillic[i] = 192;
                            break;
                        case 97: // б
                            cyrillic[i] = 193;
                            break;
                        case 98: // в
                            cyrillic[i] = 194;
                            break;
                        case 99: // г
                            cyrillic[i] = 195;
                            break;
                        case 100: // д
                            cyrillic[i] = 196;
                            break;
                        case 101: // е
                            cyrillic[i] = 197;
                            break;
                        case 102: // ж
                            cyrillic[i] = 198;
                            break;
                        case 103: // з
                            cyrillic[i] = 199;
                            break;
                        case 104: // и
                            cyrillic[i] = 200;
                            break;
                        // 105 (ASCII 'i') lands on 163 like input 188, giving Ј; its neighbours
                        // keep the plus-96 offset, 104 to 200 and 106 to 202.
                        case 105: // ј
                            cyrillic[i] = 163;
                            break;
                        case 106: // к
                            cyrillic[i] = 202;
                            break;
                        case 107: // л
                            cyrillic[i] = 203;
                            break;
                        case 108: // м
                            cyrillic[i] = 204;
                            break;
                        case 109: // н
                            cyrillic[i] = 205;
                            break;
                        case 110: // о
                            cyrillic[i] = 206;
                            break;
                        case 111: // п
                            cyrillic[i] = 207;
                            break;
                        case 112: // р
                            cyrillic[i] = 208;
                            break;
                        case 113: // с
                            cyrillic[i] = 209;
                            break;
                        case 114: // т
                            cyrillic[i] = 210;
                            break;
                        case 115: // у
                            cyrillic[i] = 211;
                            break;
                        case 116: // ф
                            cyrillic[i] = 212;
                            break;
                        case 117: // х
                            cyrillic[i] = 213;
                            break;
                        case 118: // ц
                            cyrillic[i] = 214;
                            break;
                        case 119: // ч
                            cyrillic[i] = 215;
                            break;
                        case 120: // ш
                            cyrillic[i] = 216;
                            break;
                        // 121..125 stand for Ђ Љ Њ Ћ Џ, which follow Ш (120) in this 7-bit order;
                        // their targets are the same 1251 bytes used for 144..159.
                        case 121: // ђ
                            cyrillic[i] = 128;
                            break;
                        case 122: // љ
                            cyrillic[i] = 138;
                            break;
                        case 123: // њ
                            cyrillic[i] = 140;
                            break;
                        case 124: // ћ
                            cyrillic[i] = 142;
                            break;
                        case 125: // џ
                            cyrillic[i] = 143;
                            break;
                        // Everything else, including ASCII digits, punctuation and letters below
                        // 96, is copied; code page 1251 agrees with ASCII below 128, so such bytes
                        // read back as the same characters.
                        default:
                            cyrillic[i] = array[i];
                            break;
                    }
                }
                // The whole buffer is decoded in one call with Windows code page 1251; on runtimes
                // that do not include this code page, Encoding.GetEncoding needs a code-page
                // provider registered before this line runs.
                return Encoding.GetEncoding(1251).GetString(cyrillic);
            }
            else if (type == CodeType.SerbianLatin)
            {
                // Latin path: only ASCII 91..95, the square brackets, backslash, caret and
                // underscore, are rewritten, each to a 1250 byte for a Serbian capital with a
                // diacritic.
                byte[] latin = new byte[array.Length];
                for (int i = 0; i < array.Length; i++) {
                    switch (array[i]) {
                        // Worked example: input 92 (backslash) becomes 200, which code page 1250
                        // reads as Č, and input 93 (closing bracket) becomes 208, read as Đ. The
                        // cases are not in numeric order, but each input value appears once.
                        case 93: // Đ
                            latin[i] = 208;
                            break;
                        case 95: // Ž
                            latin[i] = 142;
                            break;
                        case 94: // Š
                            latin[i] = 138;
                            break;
                        case 92: // Č
                            latin[i] = 200;
                            break;
                        case 91: // Ć
                            latin[i] = 198;
                            break;
                        // All other bytes are copied, so this scheme has no codes for lowercase č
                        // ć đ š ž and ASCII letters keep their usual meaning.
                        default:
                            latin[i] = array[i];
                            break;
                    }
                }
                // Decoded as Windows code page 1250, which also agrees with ASCII below 128, so
                // copied bytes render as their ASCII characters.
                return Encoding.GetEncoding(1250).GetString(latin);
            }
            else return "";
        }
        /// <summary>
        /// Inverse of EncodeToTypeB: takes bytes laid out in code page 1251 or 1250 order and
        /// rewrites the Serbian capitals back into 7-bit device codes, returning an ASCII string.
        /// Any other CodeType gives an empty string. Because the result is decoded with
        /// Encoding.ASCII, any byte above 127 that no case rewrote comes out as '?'.
        /// </summary>
        public static string DecodeToTypeB(byte[] array, CodeType type)
        {
            // Cyrillic path covers the 30 capital positions of code page 1251 only; lowercase 1251
            // bytes from 224 upward have no case.
            if (type == CodeType.SerbianCyrillic)
            {
                // Holds the 7-bit codes; same length as the input, so indexes line up one to one.
                byte[] latin = new byte[array.Length];
                for (int i = 0; i < array.Length; i++) {
                    switch (array[i]) {
                        // Capitals 192..216 drop by 96 onto 96..120; e.g. 193 (Б) becomes 97,
                        // ASCII 'a'. Feeding 97 back to EncodeToTypeB gives 193 again, so the
                        // round trip holds for these letters.
                        case 192: // А
                            latin[i] = 96;
                            break;
                        case 193: // Б
                            latin[i] = 97;
                            break;
                        case 194: // В
                            latin[i] = 98;
                            break;
                        case 195: // Г
                            latin[i] = 99;
                            break;
                        case 196: // Д
                            latin[i] = 100;
                            break;
                        case 197: // Е
                            latin[i] = 101;
                            break;
                        case 198: // Ж
                            latin[i] = 102;
                            break;
                        case 199: // З
                            latin[i] = 103;
                            break;
                        case 200: // И
                            latin[i] = 104;
                            break;
                        // 163 (Ј) returns to 105, the code the minus-96 rule would give to 201,
                        // which itself has no case.
                        case 163: // Ј
                            latin[i] = 105;
                            break;
                        case 202: // К
                            latin[i] = 106;
                            break;
                        case 203: // Л
                            latin[i] = 107;
                            break;
                        case 204: // М
                            latin[i] = 108;
                            break;
                        case 205: // Н
                            latin[i] = 109;
                            break;
                        case 206: // О
                            latin[i] = 110;
                            break;
                        case 207: // П
                            latin[i] = 111;
                            break;
                        case 208: // Р
                            latin[i] = 112;
                            break;
                        case 209: // С
                            latin[i] = 113;
                            break;
                        case 210: // Т
                            latin[i] = 114;
                            break;
                        case 211: // У
                            latin[i] = 115;
                            break;
                        case 212: // Ф
                            latin[i] = 116;
                            break;
                        case 213: // Х
                            latin[i] = 117;
                            break;
                        case 214: // Ц
                            latin[i] = 118;
                            break;
                        case 215: // Ч
                            latin[i] = 119;
                            break;
                        case 216: // Ш
                            latin[i] = 120;
                            break;
                        // Ђ Љ Њ Ћ Џ at 1251 bytes 128..143 become 121..125, right after Ш at 120.
                        case 128: // Ђ
                            latin[i] = 121;
                            break;
                        case 138: // Љ
                            latin[i] = 122;
                            break;
                        case 140: // Њ
                            latin[i] = 123;
                            break;
                        case 142: // Ћ
                            latin[i] = 124;
                            break;
                        case 143: // Џ
                            latin[i] = 125;
                            break;
                        // Unlisted bytes are copied; those below 128 stay readable, while those
                        // above 127, such as 1251 lowercase letters, turn into '?' in the ASCII
                        // decode that follows.
                        default:
                            latin[i] = array[i];
                            break;
                    }
                }
                return Encoding.ASCII.GetString(latin);
            }
            else if (type == CodeType.SerbianLatin)
            {
                // Latin path: the five 1250 capitals Đ Ž Č Š Ć fold back to 91..95, the exact
                // inverse of the SerbianLatin table in EncodeToTypeB.
                byte[] latin = new byte[array.Length];
                for (int i = 0; i < array.Length; i++) {
                    switch (array[i]) // конвертовање латиничних слова у ASCII кодове уређаја
                    {
                        case 208: // Đ
                            latin[i] = 93;
                            break;
                        case 142: // Ž
                            latin[i] = 95;
                            break;
                        case 200: // Č
                            latin[i] = 92;
                            break;
                        case 138: // Š
                            latin[i] = 94;
                            break;
                        case 198: // Ć
                            latin[i] = 91;
                            break;
                        // Lowercase diacritics such as 1250 byte 154 (š) have no case, are copied,
                        // and then decode as '?'.
                        default:
                            latin[i] = array[i];
                            break;
                    }
                }
                return Encoding.ASCII.GetString(latin);
            }
            else return "";
        }
        /// <summary>
        /// String form of EncodeToTypeB: the text is first turned into bytes with Encoding.ASCII
        /// and then run through the same tables. Any other CodeType returns the input string
        /// itself. For SerbianCyrillic, "a" becomes Б: ASCII 97, then 193, then 1251 decodes it as
        /// Б.
        /// </summary>
        public static string EncodeToType(string str, CodeType type)
        {
            if (type == CodeType.SerbianCyrillic)
            {
                // Encoding.ASCII writes '?' (63) for each char above 127, so the 128..255 cases
                // below are never hit from this method; only 96..125 and copied bytes matter. A
                // null str throws from GetBytes.
                byte[] array = Encoding.ASCII.GetBytes(str);

                byte[] cyrillic = new byte[array.Length];
                for (int i = 0; i < array.Length; i++) {
                    // Same table as in EncodeToTypeB; a change to one copy has to be made in the
                    // other for the string and byte forms to keep agreeing.
                    switch (array[i]) { // конвертовање почетних латинских слова у ЋИРИЛИЧНА
                        case 224: // А
                            cyrillic[i] = 192;
                            break;
                        case 225: // Б
                            cyrillic[i] = 193;
                            break;
                        case 226: // В
                            cyrillic[i] = 194;
                            break;
                        case 227: // Г
                            cyrillic[i] = 195;
                            break;
                        case 228: // Д
                            cyrillic[i] = 196;
                            break;
                        case 229: // Е
                            cyrillic[i] = 197;
                            break;
                        case 230: // Ж
                            cyrillic[i] = 198;
                            break;
                        case 231: // З
                            cyrillic[i] = 199;
                            break;
                        case 232: // И
                            cyrillic[i] = 200;
                            break;
                        case 188: // Ј
                            cyrillic[i] = 163;
                            break;
                        case 234: // К
                            cyrillic[i] = 202;
                            break;
                        case 235: // Л
                            cyrillic[i] = 203;
                            break;
                        case 236: // М
                            cyrillic[i] = 204;
                            break;
                        case 237: // Н
                            cyrillic[i] = 205;
                            break;
                        case 238: // О
                            cyrillic[i] = 206;
                            break;
                        case 239: // П
                            cyrillic[i] = 207;
                            break;
                        case 240: // Р
                            cyrillic[i] = 208;
                            break;
                        case 241: // С
                            cyrillic[i] = 209;
                            break;
                        case 242: // Т
                            cyrillic[i] = 210;
                            break;
                        case 243: // У
                            cyrillic[i] = 211;
                            break;
                        case 244: // Ф
                            cyrillic[i] = 212;
                            break;
                        case 245: // Х
                            cyrillic[i] = 213;
                            break;
                        case 246: // Ц
                            cyrillic[i] = 214;
                            break;
                        case 247: // Ч
                            cyrillic[i] = 215;
                            break;
                        case 248: // Ш
                            cyrillic[i] = 216;
                            break;
                        case 144: // Ђ
                            cyrillic[i] = 128;
                            break;
                        case 154: // Љ
                            cyrillic[i] = 138;
                            break;
                        case 156: // Њ
                            cyrillic[i] = 140;
                            break;
                        case 158: // Ћ
                            cyrillic[i] = 142;
                            break;
                        case 159: // Џ
                            cyrillic[i] = 143;
                            break;
                        // The range this method actually reaches: backtick through closing brace
                        // (96..125) map to 1251 capitals 192..216, with Ј at 163 and Ђ Љ Њ Ћ Џ at
                        // 128..143.
                        case 96: // а
                            cyrillic[i] = 192;
                            break;
                        case 97: // б
                            cyrillic[i] = 193;
                            break;
                        case 98: // в
                            cyrillic[i] = 194;
                            break;
                        case 99: // г
                            cyrillic[i] = 195;
                            break;
                        case 100: // д
                            cyrillic[i] = 196;
                            break;
                        case 101: // е
                            cyrillic[i] = 197;
                            break;
                        case 102: // ж
                            cyrillic[i] = 198;
                            break;
                        case 103: // з
                            cyrillic[i] = 199;
                            break;
                        case 104: // и
                            cyrillic[i] = 200;
                            break;
                        case 105: // ј
                            cyrillic[i] = 163;
                            break;
                        case 106: // к
                            cyrillic[i] = 202;
                            break;
                        case 107: // л
                            cyrillic[i] = 203;
                            break;
                        case 108: // м
                            cyrillic[i] = 204;
                            break;
                        case 109: // н
                            cyrillic[i] = 205;
                            break;
                        case 110: // о
                            cyrillic[i] = 206;
                            break;
                        case 111: // п
                            cyrillic[i] = 207;
                            break;
                        case 112: // р
                            cyrillic[i] = 208;
                            break;
                        case 113: // с
                            cyrillic[i] = 209;
                            break;
                        case 114: // т
                            cyrillic[i] = 210;
                            break;
                        case 115: // у
                            cyrillic[i] = 211;
                            break;
                        case 116: // ф
                            cyrillic[i] = 212;
                            break;
                        case 117: // х
                            cyrillic[i] = 213;
                            break;
                        case 118: // ц
                            cyrillic[i] = 214;
                            break;
                        case 119: // ч
                            cyrillic[i] = 215;
                            break;
                        case 120: // ш
                            cyrillic[i] = 216;
                            break;
                        case 121: // ђ
                            cyrillic[i] = 128;
                            break;
                        case 122: // љ
                            cyrillic[i] = 138;
                            break;
                        case 123: // њ
                            cyrillic[i] = 140;
                            break;
                        case 124: // ћ
                            cyrillic[i] = 142;
                            break;
                        case 125: // џ
                            cyrillic[i] = 143;
                            break;
                        // Other ASCII bytes, including the '?' bytes produced for non-ASCII input,
                        // are copied unchanged.
                        default:
                            cyrillic[i] = array[i];
                            break;
                    }
                }
                return Encoding.GetEncoding(1251).GetString(cyrillic);
            }
            else if (type == CodeType.SerbianLatin)
            {
                // Same ASCII conversion as the Cyrillic branch, so text that already contains Č or
                // Š arrives here as '?'; only ASCII codes 91..95 get converted.
                byte[] array = Encoding.ASCII.GetBytes(str);

                byte[] latin = new byte[array.Length];
                for (int i = 0; i < array.Length; i++) {
                    // Same five-entry table as EncodeToTypeB's Latin path; e.g. ']' (93) becomes
                    // 208, which 1250 reads as Đ.
                    switch (array[i]) {
                        case 93: // Đ
                            latin[i] = 208;
                            break;
                        case 95: // Ž
                            latin[i] = 142;
                            break;
                        case 94: // Š
                            latin[i] = 138;
                            break;
                        case 92: // Č
                            latin[i] = 200;
                            break;
                        case 91: // Ć
                            latin[i] = 198;
                            break;
                        default:
                            latin[i] = array[i];
                            break;
                    }
                }
                // Decoded as 1250; bytes below 128 read as their ASCII characters.
                return Encoding.GetEncoding(1250).GetString(latin);
            }
            else return str;
        }

        /// <summary>
        /// String form of DecodeToTypeB: encodes the text with code page 1251 or 1250, rewrites the
        /// Serbian capitals to 7-bit codes, and returns an ASCII string. Any other CodeType returns
        /// the input unchanged. Example for SerbianCyrillic: "Б" encodes to 193, becomes 97 and
        /// returns "a", undoing EncodeToType.
        /// </summary>
        public static string DecodeToType(string str, CodeType type)
        {
            if (type == CodeType.SerbianCyrillic)
            {
                // Code page 1251 gives one byte per char it can represent, so the table below sees
                // the same byte values EncodeToType produces.
                byte[] temp = Encoding.GetEncoding(1251).GetBytes(str);

                byte[] latin = new byte[temp.Length];
                for (int i = 0; i < temp.Length; i++) {
                    // Same 30-entry capital table as DecodeToTypeB; lowercase Cyrillic such as а
                    // (1251 byte 224) has no case, is copied, and then becomes '?' in the ASCII
                    // decode.
                    switch (temp[i]) {
                        // Round trip: EncodeToType of a backtick gives А; here А encodes to 192
                        // and returns to 96, the backtick again.
                        case 192: // А
                            latin[i] = 96;
                            break;
                        case 193: // Б
                            latin[i] = 97;
                            break;
                        case 194: // В
                            latin[i] = 98;
                            break;
                        case 195: // Г
                            latin[i] = 99;
                            break;
                        case 196: // Д
                            latin[i] = 100;
                            break;
                        case 197: // Е
                            latin[i] = 101;
                            break;
                        case 198: // Ж
                            latin[i] = 102;
                            break;
                        case 199: // З
                            latin[i] = 103;
                            break;
                        case 200: // И
                            latin[i] = 104;
                            break;
                        // Ј (163) returns to 105, the ASCII 'i', matching the 105 case of
                        // EncodeToType.
                        case 163: // Ј
                            latin[i] = 105;
                            break;
                        case 202: // К
                            latin[i] = 106;
                            break;
                        case 203: // Л
                            latin[i] = 107;
                            break;
                        case 204: // М
                            latin[i] = 108;
                            break;
                        case 205: // Н
                            latin[i] = 109;
                            break;
                        case 206: // О
                            latin[i] = 110;
                            break;
                        case 207: // П
                            latin[i] = 111;
                            break;
                        case 208: // Р
                            latin[i] = 112;
                            break;
                        case 209: // С
                            latin[i] = 113;
                            break;
                        case 210: // Т
                            latin[i] = 114;
                            break;
                        case 211: // У
                            latin[i] = 115;
                            break;
                        case 212: // Ф
                            latin[i] = 116;
                            break;
                        case 213: // Х
                            latin[i] = 117;
                            break;
                        case 214: // Ц
                            latin[i] = 118;
                            break;
                        case 215: // Ч
                            latin[i] = 119;
                            break;
                        case 216: // Ш
                            latin[i] = 120;
                            break;
                        // Ђ Љ Њ Ћ Џ return to 121..125, the ASCII 'y', 'z', and the three chars
                        // from the opening brace to the closing brace.
                        case 128: // Ђ
                            latin[i] = 121;
                            break;
                        case 138: // Љ
                            latin[i] = 122;
                            break;
                        case 140: // Њ
                            latin[i] = 123;
                            break;
                        case 142: // Ћ
                            latin[i] = 124;
                            break;
                        case 143: // Џ
                            latin[i] = 125;
                            break;
                        // Bytes from plain ASCII text pass through and come back as the same
                        // characters.
                        default:
                            latin[i] = temp[i];
                            break;
                    }
                }
                return Encoding.ASCII.GetString(latin);
            }
            else if (type == CodeType.SerbianLatin)
            {
                // Code page 1250 puts Đ, Ž, Č, Š and Ć at the byte values tested below; Cyrillic
                // letters cannot be represented in 1250 and are replaced by the encoder's fallback
                // before the table runs.
                byte[] temp = Encoding.GetEncoding(1250).GetBytes(str);

                byte[] latin = new byte[temp.Length];
                for (int i = 0; i < temp.Length; i++) {
                    switch (temp[i]) // конвертовање латиничних слова у ASCII кодове уређаја
                    {
                        // Worked example: the text ČAŠA encodes to 200, 65, 138, 65 and comes back
                        // as backslash, 'A', caret, 'A'.
                        case 208: // Đ
                            latin[i] = 93;
                            break;
                        case 142: // Ž
                            latin[i] = 95;
                            break;
                        case 200: // Č
                            latin[i] = 92;
                            break;
                        case 138: // Š
                            latin[i] = 94;
                            break;
                        case 198: // Ć
                            latin[i] = 91;
                            break;
                        // Lowercase č ć đ š ž keep their 1250 bytes, all above 127, and turn into
                        // '?' in the ASCII decode.
                        default:
                            latin[i] = temp[i];
                            break;
                    }
                }
                return Encoding.ASCII.GetString(latin);
            }
            else return str;
        }



        /// <summary>
        /// Converts a buffer of the device's 8-bit codes into a Unicode string. Each byte is
        /// remapped to a Windows code-page byte and tagged with the code page that gives it
        /// meaning: 0 for 1251, 1 for 1250, 2 for ASCII. That single byte is decoded with its code
        /// page and appended, so one buffer can mix Cyrillic and Latin text. DecodeGp100Bytes maps
        /// all 70 listed letters back to the same device codes; a null array throws on
        /// array.Length.
        /// </summary>
        public static string EncodeGp100Bytes(byte[] array)
        {
            // The result grows by one decoded char per input byte; an empty array returns the
            // empty string.
            string temp = "";

            // Holds the code-page byte for each position; it is never decoded as a whole, only one
            // slot at a time, because neighbouring slots may belong to different code pages.
            byte[] cyrillic = new byte[array.Length];

            for (int i = 0; i < array.Length; i++) {
                // Code-page tag for the current byte; every branch of the switch overwrites it.
                int type = 0;
                switch (array[i]) // конвертовање кодова уређаја у CP записе
                //0–категорија 1251, 1–категорија 1250, 2–ascii
                {
                    // Device capitals run 128..157 in Serbian alphabetical order (А Б В Г Д Ђ Е Ж
                    // З И Ј К Л Љ М Н Њ О П Р С Т Ћ У Ф Х Ц Ч Џ Ш) and are sent to the 1251
                    // capitals, e.g. 128 to 192 (А).
                    case 128: // А
                        cyrillic[i] = 192;
                        type = 0;
                        break;
                    case 129: // Б
                        cyrillic[i] = 193;
                        type = 0;
                        break;
                    case 130: // В
                        cyrillic[i] = 194;
                        type = 0;
                        break;
                    case 131: // Г
                        cyrillic[i] = 195;
                        type = 0;
                        break;
                    case 132: // Д
                        cyrillic[i] = 196;
                        type = 0;
                        break;
                    // Е is 134, not 133, because Ђ sits between Д and Е in device order; its case
                    // is listed further down with the other Serbian-only capitals.
                    case 134: // Е
                        cyrillic[i] = 197;
                        type = 0;
                        break;
                    case 135: // Ж
                        cyrillic[i] = 198;
                        type = 0;
                        break;
                    case 136: // З
                        cyrillic[i] = 199;
                        type = 0;
                        break;
                    case 137: // И
                        cyrillic[i] = 200;
                        type = 0;
                        break;
                    // Device 138 (Ј) maps to 163, its 1251 position, rather than continuing the
                    // run from 200.
                    case 138: // Ј
                        cyrillic[i] = 163;
                        type = 0;
                        break;
                    case 139: // К
                        cyrillic[i] = 202;
                        type = 0;
                        break;
                    case 140: // Л
                        cyrillic[i] = 203;
                        type = 0;
                        break;
                    case 142: // М
                        cyrillic[i] = 204;
                        type = 0;
                        break;
                    case 143: // Н
                        cyrillic[i] = 205;
                        type = 0;
                        break;
                    case 145: // О
                        cyrillic[i] = 206;
                        type = 0;
                        break;
                    case 146: // П
                        cyrillic[i] = 207;
                        type = 0;
                        break;
                    case 147: // Р
                        cyrillic[i] = 208;
                        type = 0;
                        break;
                    case 148: // С
                        cyrillic[i] = 209;
                        type = 0;
                        break;
                    case 149: // Т
                        cyrillic[i] = 210;
                        type = 0;
                        break;
                    case 151: // У
                        cyrillic[i] = 211;
                        type = 0;
                        break;
                    case 152: // Ф
                        cyrillic[i] = 212;
                        type = 0;
                        break;
                    case 153: // Х
                        cyrillic[i] = 213;
                        type = 0;
                        break;
                    case 154: // Ц
                        cyrillic[i] = 214;
                        type = 0;
                        break;
                    case 155: // Ч
                        cyrillic[i] = 215;
                        type = 0;
                        break;
                    case 157: // Ш
                        cyrillic[i] = 216;
                        type = 0;
                        break;
                    // The Serbian-only capitals at device 133, 141, 144, 150 and 156 go to 1251
                    // bytes 128, 138, 140, 142 and 143.
                    case 133: // Ђ
                        cyrillic[i] = 128;
                        type = 0;
                        break;
                    case 141: // Љ
                        cyrillic[i] = 138;
                        type = 0;
                        break;
                    case 144: // Њ
                        cyrillic[i] = 140;
                        type = 0;
                        break;
                    case 150: // Ћ
                        cyrillic[i] = 142;
                        type = 0;
                        break;
                    case 156: // Џ
                        cyrillic[i] = 143;
                        type = 0;
                        break;
                    // Lowercase device codes 158..187 follow the same alphabetical order, 30 above
                    // the capitals; e.g. 158 (а) becomes 1251 byte 224 and 159 (б) becomes 225.
                    case 158: // а
                        cyrillic[i] = 224;
                        type = 0;
                        break;
                    case 159: // б
                        cyrillic[i] = 225;
                        type = 0;
                        break;
                    case 160: // в
                        cyrillic[i] = 226;
                        type = 0;
                        break;
                    case 161: // г
                        cyrillic[i] = 227;
                        type = 0;
                        break;
                    case 162: // д
                        cyrillic[i] = 228;
                        type = 0;
                        break;
                    case 164: // е
                        cyrillic[i] = 229;
                        type = 0;
                        break;
                    case 165: // ж
                        cyrillic[i] = 230;
                        type = 0;
                        break;
                    case 166: // з
                        cyrillic[i] = 231;
                        type = 0;
                        break;
                    case 167: // и
                        cyrillic[i] = 232;
                        type = 0;
                        break;
                    // ј at device 168 maps to 1251 byte 188, mirroring Ј at 163.
                    case 168: // ј
                        cyrillic[i] = 188;
                        type = 0;
                        break;
                    case 169: // к
                        cyrillic[i] = 234;
                        type = 0;
                        break;
                    case 170: // л
                        cyrillic[i] = 235;
                        type = 0;
                        break;
                    case 172: // м
                        cyrillic[i] = 236;
                        type = 0;
                        break;
                    case 173: // н
                        cyrillic[i] = 237;
                        type = 0;
                        break;
                    case 175: // о
                        cyrillic[i] = 238;
                        type = 0;
                        break;
                    case 176: // п
                        cyrillic[i] = 239;
                        type = 0;
                        break;
                    case 177: // р
                        cyrillic[i] = 240;
                        type = 0;
                        break;
                    case 178: // с
                        cyrillic[i] = 241;
                        type = 0;
                        break;
                    case 179: // т
                        cyrillic[i] = 242;
                        type = 0;
                        break;
                    case 181: // у
                        cyrillic[i] = 243;
                        type = 0;
                        break;
                    case 182: // ф
                        cyrillic[i] = 244;
                        type = 0;
                        break;
                    case 183: // х
                        cyrillic[i] = 245;
                        type = 0;
                        break;
                    case 184: // ц
                        cyrillic[i] = 246;
                        type = 0;
                        break;
                    case 185: // ч
                        cyrillic[i] = 247;
                        type = 0;
                        break;
                    case 187: // ш
                        cyrillic[i] = 248;
                        type = 0;
                        break;
                    // The lowercase Serbian-only letters at device 163, 171, 174, 180 and 186 go
                    // to 1251 bytes 144, 154, 156, 158 and 159.
                    case 163: // ђ
                        cyrillic[i] = 144;
                        type = 0;
                        break;
                    case 171: // љ
                        cyrillic[i] = 154;
                        type = 0;
                        break;
                    case 174: // њ
                        cyrillic[i] = 156;
                        type = 0;
                        break;
                    case 180: // ћ
                        cyrillic[i] = 158;
                        type = 0;
                        break;
                    case 186: // џ
                        cyrillic[i] = 159;
                        type = 0;
                        break;
                    // Device 188..192 hold Ć Č Đ Ž Š and 193..197 the lowercase ć č đ ž š; these
                    // are tagged 1 so they are decoded with code page 1250.
                    case 192: // Š
                        cyrillic[i] = 138;
                        type = 1;
                        break;
                    case 191: // Ž
                        cyrillic[i] = 142;
                        type = 1;
                        break;
                    case 190: // Đ
                        cyrillic[i] = 208;
                        type = 1;
                        break;
                    case 188: // Ć
                        cyrillic[i] = 198;
                        type = 1;
                        break;
                    case 189: // Č
                        cyrillic[i] = 200;
                        type = 1;
                        break;
                    // Several 1250 targets reuse byte values that also appear above with tag 0:
                    // 154 is š in 1250 but љ in 1251, and 158 is ž in 1250 but ћ in 1251. Only the
                    // tag keeps them apart when the byte is decoded.
                    case 197: // š
                        cyrillic[i] = 154;
                        type = 1;
                        break;
                    case 196: // ž
                        cyrillic[i] = 158;
                        type = 1;
                        break;
                    case 195: // đ
                        cyrillic[i] = 240;
                        type = 1;
                        break;
                    case 193: // ć
                        cyrillic[i] = 230;
                        type = 1;
                        break;
                    case 194: // č
                        cyrillic[i] = 232;
                        type = 1;
                        break;
                    // Every other byte is tagged ASCII; 0..127 decode to themselves, and 198..255,
                    // which have no case, become '?' under Encoding.ASCII.
                    default:
                        cyrillic[i] = array[i];
                        type = 2;
                        break;
                }
                // Decoding the single byte at index i with the tagged code page yields one char,
                // so the result has one char per input byte.
                if (type == 0)
                    temp += Encoding.GetEncoding(1251).GetString(cyrillic, i, 1);
                else if (type == 1)
                    temp += Encoding.GetEncoding(1250).GetString(cyrillic, i, 1);
                else
                    temp += Encoding.ASCII.GetString(cyrillic, i, 1);
            }
            return temp;
        }

        //конвертовање латинице/ћирилице у кодове уређаја
        public static byte[] DecodeGp100Bytes(string text)
        {
            // Inverse of EncodeGp100Bytes: turns Unicode text into the device's 8-bit codes, one
            // byte per char. Serbian Cyrillic letters and ten Latin diacritics get their codes
            // from the switch; every other char goes through Encoding.ASCII, so ASCII text is
            // copied and unsupported chars become '?' (63). A null text throws on text.Length, and
            // an empty text gives an empty array.
            List<byte> temp = new List<byte>();
            // Each char listed here has a case in the switch below; the array only serves the
            // membership test that keeps other chars away from the switch.
            char[] charsCyrillic = { 'А', 'Б', 'В', 'Г', 'Д', 'Е', 'Ж', 'З', 'И', 'Ј', 'К', 'Л', 'М', 'Н', 'О', 'П', 'Р', 'С', 'Т', 'У', 'Ф', 'Х', 'Ц', 'Ч', 'Ш', 'Ђ', 'Љ', 'Њ', 'Ћ', 'Џ', 'а', 'б', 'в', 'г', 'д', 'е', 'ж', 'з', 'и', 'ј', 'к', 'л', 'м', 'н', 'о', 'п', 'р', 'с', 'т', 'у', 'ф', 'х', 'ц', 'ч', 'ш', 'ђ', 'љ', 'њ', 'ћ', 'џ' };
            // Latin letters with diacritics the device table covers, capital and lowercase.
            char[] charsLatin = { 'Š', 'Ž', 'Đ', 'Ć', 'Č', 'š', 'ž', 'đ', 'ć', 'č' };

            // Declared outside the loop and not reset per char; the switch has no default, so the
            // membership test is what makes sure it is set before it is added.
            byte code = 0;
            for (int i = 0; i < text.Length; i++) {
                // Contains is a linear LINQ scan over the two arrays; a char outside them skips
                // the switch, which would otherwise leave code at the previous char's value.
                if (charsCyrillic.Contains(text[i]) || charsLatin.Contains(text[i]))
                {
                    switch (text[i])
                    {
                        // Example: 'А' gives 128 and 'Ђ' gives 133, the device's alphabetical
                        // order; EncodeGp100Bytes maps 128 back to 1251 byte 192, which decodes to
                        // А again.
                        case 'А':
                            code = 128;
                            break;
                        case 'Б':
                            code = 129;
                            break;
                        case 'В':
                            code = 130;
                            break;
                        case 'Г':
                            code = 131;
                            break;
                        case 'Д':
                            code = 132;
                            break;
                        case 'Е':
                            code = 134;
                            break;
                        case 'Ж':
                            code = 135;
                            break;
                        case 'З':
                            code = 136;
                            break;
                        case 'И':
                            code = 137;
                            break;
                        case 'Ј':
                            code = 138;
                            break;
                        case 'К':
                            code = 139;
                            break;
                        case 'Л':
                            code = 140;
                            break;
                        case 'М':
                            code = 142;
                            break;
                        case 'Н':
                            code = 143;
                            break;
                        case 'О':
                            code = 145;
                            break;
                        case 'П':
                            code = 146;
                            break;
                        case 'Р':
                            code = 147;
                            break;
                        case 'С':
                            code = 148;
                            break;
                        case 'Т':
                            code = 149;
                            break;
                        case 'У':
                            code = 151;
                            break;
                        case 'Ф':
                            code = 152;
                            break;
                        case 'Х':
                            code = 153;
                            break;
                        case 'Ц':
                            code = 154;
                            break;
                        case 'Ч':
                            code = 155;
                            break;
                        case 'Ш':
                            code = 157;
                            break;
                        // Serbian-only capitals fill the gaps in the run: Ђ 133, Љ 141, Њ 144, Ћ
                        // 150, Џ 156.
                        case 'Ђ':
                            code = 133;
                            break;
                        case 'Љ':
                            code = 141;
                            break;
                        case 'Њ':
                            code = 144;
                            break;
                        case 'Ћ':
                            code = 150;
                            break;
                        case 'Џ':
                            code = 156;
                            break;
                        // Lowercase letters sit 30 above their capitals: 'а' is 158, 'ђ' 163, 'ш'
                        // 187.
                        case 'а':
                            code = 158;
                            break;
                        case 'б':
                            code = 159;
                            break;
                        case 'в':
                            code = 160;
                            break;
                        case 'г':
                            code = 161;
                            break;
                        case 'д':
                            code = 162;
                            break;
                        case 'е':
                            code = 164;
                            break;
                        case 'ж':
                            code = 165;
                            break;
                        case 'з':
                            code = 166;
                            break;
                        case 'и':
                            code = 167;
                            break;
                        case 'ј':
                            code = 168;
                            break;
                        case 'к':
                            code = 169;
                            break;
                        case 'л':
                            code = 170;
                            break;
                        case 'м':
                            code = 172;
                            break;
                        case 'н':
                            code = 173;
                            break;
                        case 'о':
                            code = 175;
                            break;
                        case 'п':
                            code = 176;
                            break;
                        case 'р':
                            code = 177;
                            break;
                        case 'с':
                            code = 178;
                            break;
                        case 'т':
                            code = 179;
                            break;
                        case 'у':
                            code = 181;
                            break;
                        case 'ф':
                            code = 182;
                            break;
                        case 'х':
                            code = 183;
                            break;
                        case 'ц':
                            code = 184;
                            break;
                        case 'ч':
                            code = 185;
                            break;
                        case 'ш':
                            code = 187;
                            break;
                        case 'ђ':
                            code = 163;
                            break;
                        case 'љ':
                            code = 171;
                            break;
                        case 'њ':
                            code = 174;
                            break;
                        case 'ћ':
                            code = 180;
                            break;
                        case 'џ':
                            code = 186;
                            break;

                        // Latin diacritics land in 188..197: capitals Ć Č Đ Ž Š at 188..192,
                        // lowercase ć č đ ž š at 193..197.
                        case 'Š':
                            code = 192;
                            break;
                        case 'Ž':
                            code = 191;
                            break;
                        case 'š':
                            code = 197;
                            break;
                        case 'ž':
                            code = 196;
                            break;
                        case 'Ć':
                            code = 188;
                            break;
                        case 'Č':
                            code = 189;
                            break;
                        case 'Đ':
                            code = 190;
                            break;
                        case 'ć':
                            code = 193;
                            break;
                        case 'č':
                            code = 194;
                            break;
                        case 'đ':
                            code = 195;
                            break;
                    }
                    // One byte is added for each char, so the returned array has text.Length
                    // entries.
                    temp.Add(code);
                }
                else
                {
                    // A char outside both lists gets its ASCII code if it is in 0..127 and '?'
                    // (63) otherwise, including Cyrillic letters such as Й that the device table
                    // lacks.
                    byte[] a = Encoding.ASCII.GetBytes(new char[] { text[i] });
                    // Only the first byte is taken; Encoding.ASCII gives one byte for the single
                    // char passed in.
                    temp.Add(a[0]);
                }
            }
            // Copies the collected codes into the array returned to the caller.
            return temp.ToArray();
        }
    }
}

/*
 * Talks to a device over the serial port held by Module.Instance. InitializeECR waits briefly,
 * then drains whatever bytes are waiting. It reports whether one complete frame arrived: a 0x0A,
 * later a 0x0D, then two checksum bytes. Those two bytes are stored in Module.Instance.CRC1 and
 * CRC2. Sleep is the busy-wait used before that read, and RemoveChar and ZENNOVIKNumBytes are
 * string and digit helpers. All members are static, so the byte arrays, the port and the CRC
 * fields are shared by every caller.
 */
using System;
using System.Linq;
using System.Text;
using System.Threading;

namespace EleCasRegCom
{
    public class Commands
    {
        /// <summary>
        /// These are arrays, so any caller can change them element by element, and the change is
        /// seen by every later user.
        /// </summary>
        public static byte[] SenderCommand = { 0x6, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xd, 0xfe, 0xfe, 0x6 };
        public static byte[] ReadOperator = { 0xa, 0x54, 0x32, 0x3b };
        public static byte[] ReadConfiguration = { 0xa, 0x52, 0x31, 0x3b, 0x31, 0x3b, 0xd, 0xe7, 0x85 };
        public static byte[] ReadRF = { 0xa, 0x52, 0x35, 0x3b, 0x31, 0x3b, 0xd, 0x4d, 0x29 };
        public static byte[] ECRreg = { 0xa, 0x52, 0x31, 0x32, 0x3b, 0x31, 0x3b, 0xd, 0xd6, 0x49 };
        public static byte[] ibfmChar = { 0xa, 0x52, 0x31, 0x38, 0x3b, 0x31, 0x3b, 0xd, 0x56, 0x46 };
        public static byte[] ibfmNum = { 0xa, 0x52, 0x31, 0x37, 0x3b, 0x31, 0x3b, 0xd, 0x56, 0x4e };
        public static byte[] pib = { 0xa, 0x52, 0x31, 0x39, 0x3b, 0x31, 0x3b, 0xd, 0x7c, 0xed };
        public static byte[] clear = { 0xa, 0x5a, 0x30, 0x3b, 0x31, 0x3b, 0xd, 0x14, 0xb7 };


        /// <summary>
        /// Spins on the clock instead of blocking the thread, so it keeps a core busy for the whole
        /// wait. It returns only once elapsed time strictly exceeds miliseconds: a negative value
        /// returns at once, and 0 returns as soon as the clock has moved.
        /// </summary>
        public static void Sleep(int miliseconds) //int.MaxValue == 596 hours (24.8 days)
        {
            DateTime t1 = System.DateTime.Now;
            bool continueLoop = true;
            while (continueLoop)
            {
                TimeSpan TS = System.DateTime.Now.Subtract(t1);
                if (TS.TotalMilliseconds > miliseconds) { continueLoop = false; }
            }
        }

        /// <summary>
        /// Copies every character other than cha, then appends ".00" when the input had no '.'. For
        /// example, ("1,250", ',') gives "1250.00" and ("1,250.5", ',') gives "1250.5". The dot
        /// test looks at the input, so removing '.' itself yields a number with no ".00". A null
        /// string throws.
        /// </summary>
        public static string RemoveChar(string strin, char cha)
        {
            char[] a = new char[strin.Length];
            int i = 0;
            for (int j = 0; j < strin.Length; j++)
            {
                if (strin[j] != cha) { a[i] = strin[j]; i++; }
            }
            string pp = "";
            if (strin.Contains("."))
                pp = new string(a, 0, i);
            else pp = new string(a, 0, i) + ".00";
            return pp;
        }

        /// <summary>
        /// Maps a one-digit string to its ASCII code, "0" to 48 up to "9" to 57. Any other input,
        /// including null, empty or multi-character strings, falls through to 48, the code of "0".
        /// </summary>
        public static byte ZENNOVIKNumBytes(string str)
        {

            switch (str)
            {
                case "0":
                    return 48;
                case "1":
                    return 49;
                case "2":
                    return 50;
                case "3":
                    return 51;
                case "4":
                    return 52;
                case "5":
                    return 53;
                case "6":
                    return 54;
                case "7":
                    return 55;
                case "8":
                    return 56;
                case "9":
                    return 57;
                default:
                    return 48;
            }
        }

        /// <summary>
        /// Returns false without waiting when no byte has arrived yet, because the read loops run
        /// only while BytesToRead is above zero.
        /// </summary>
        public static bool InitializeECR()
        {
            // The fixed 200 ms busy-wait gives the device time to start its reply before the port
            // is polled.
            Sleep(200);
            byte[] buf = new byte[1024];
          


            bool found = false;
            bool CR1 = false;
            int j = 0;
            int k = 0;
            int a = 0;
            int d = 0;
            int oa = 0;
            int od = 0;
            bool aok = false;
            bool dok = false;
            bool first = false;

            DateTime t1 = System.DateTime.Now;
            int resultIndex = 0;

            int cc = 0;
            
            bool resultFound = false;
            bool go = true;
            bool jump = false;
            while (true)
            {
                EventLogger.WriteInfoToFile("**** INIT ToRead -> " + Module.Instance.SerialPort.BytesToRead, true);
                while (Module.Instance.SerialPort.BytesToRead > 0)
                {
                    int byteRead = 0;
                    try
                    {
                        // ReadByte can throw TimeoutException; the catch below logs it, and the
                        // loop tries again while bytes remain.
                        byteRead = Module.Instance.SerialPort.ReadByte();
                      
                        // Only the first 1024 bytes are kept. resultIndex keeps counting, so the
                        // positions in a and d can point past the buffer.
                        if (resultIndex < buf.Length)
                        {
                            buf[resultIndex] = (byte)byteRead;
                        }
                        resultIndex++;

                        // A 0x0A restarts frame detection and drops any trailer seen so far,
                        // except as one of the two checksum bytes after the 0x0D.
                        if (byteRead == 0xa && !CR1)
                        {
                            // a and d hold positions one past the 0x0A or 0x0D, because
                            // resultIndex has already been incremented for this byte.
                            a = resultIndex;
                            found = true;
                            CR1 = false;
                        }
                        else if (byteRead == 0xd && found == true && !CR1)
                        {
                            d = resultIndex;
                            CR1 = true;
                            first = false;
                        }
                        else
                        {
                            // Only bytes after the first 0x0D of a started frame count as checksum
                            // bytes, including a further 0x0D or a 0x0A.
                            if (found == true && CR1 == true)
                            {
                                if (first == false)
                                {
                                    first = true;
                                    Module.Instance.CRC1 = (byte)byteRead;
                                    EventLogger.WriteInfoToFile("****PODESENI CRC1***** ->" + Module.Instance.CRC1, true);
                                }
                                else
                                {

                                    // The second byte after the 0x0D completes a frame and resets
                                    // detection. For example, 0x0A, 0x41, 0x0D, c1, c2 gives a=1,
                                    // d=3, CRC1=c1 and CRC2=c2. Draining continues afterwards, so
                                    // a later complete frame in the same batch overwrites both CRC
                                    // values.
                                    found = false;
                                    CR1 = false;
                                    j = a;
                                    k = d;
                                    resultFound = true;
                                    Module.Instance.CRC2 = (byte)byteRead;
                                    EventLogger.WriteInfoToFile("****PODESENI CRC2***** ->" + Module.Instance.CRC2, true);
                                }

                            }
                        }
                        EventLogger.WriteInfoToFile("**** INIT Recieved Do Sada ->  init->" + go + " found->" + resultFound + " fst->" + first + " aok->" + found + " dok_>" + CR1 + " a->" + a + " d_>" + d + "   oaFin->" + oa + " odFin->" + od + "  prviCRC->" + aok + "  DrugiCRC->" + dok + "  " + System.Text.Encoding.ASCII.GetString(buf), true);

                    }
                    catch (TimeoutException ex)
                    {
                        EventLogger.WriteInfoToFile("**** Timeout -> " + ex.Message, true);
                    }
                }
                // A frame completed anywhere in the drained bytes makes the call succeed.
                if (resultIndex > 0 && resultFound == true)
                {
                    EventLogger.WriteInfoToFile("**** Serial Port Recieved (oaFin,odFin)-> (" + oa + "," + od + ")" + System.Text.Encoding.ASCII.GetString(buf), true);
                    return true;
                }
                else
                {
                    EventLogger.WriteInfoToFile("**** INIT TTTPort Recieved -> " + resultIndex + " found->" + resultFound + " str_>" + System.Text.Encoding.ASCII.GetString(buf) + " str.Len->" + buf.Length, true);
                    // Allows one extra pass when more bytes arrived during the drain. After that
                    // pass, or when nothing new is waiting, the method gives up and returns false.
                    if (jump == false && Module.Instance.SerialPort.BytesToRead > 0)
                    {

                        EventLogger.WriteInfoToFile("**** INIT TTTPort Recieved JUMP -> " + resultIndex + "   str-> " + System.Text.Encoding.ASCII.GetString(buf), true);
                        jump = true;
                    }
                    else break;
                }
            }
            return false;
        }

    }
}

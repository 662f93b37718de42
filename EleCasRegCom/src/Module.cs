/*
 * Holds shared settings and state for talking to a cash register over a serial port, plus helpers
 * for prices, dates, bits and received frames. Most properties read and write static fields, so
 * every holder of Instance sees the same values; the journal range and default VAT live on the
 * instance instead. The static constructor prepares the lock object and default regime, then the
 * first read of Instance creates the port, the lists and the fixed OK reply once. A Module built
 * with new before Instance has run sees those fields as null.
 */
using EleCasRegCom.GP100;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO.Ports;
using System.Threading;
using System.Windows.Forms;

namespace EleCasRegCom
{
	public class Module
	{
		public delegate void PortClosedEventHandler(string Status);
		private static int _serPorTim;
		private static int _attTim;
		private static string _portName;
		private static int _baud;
		private static int _dataBits;
		private static Parity _parity;
		private static StopBits _stopBits;
		private static Handshake _handshake;
		private static byte _nh;
		private static byte _nl;
		private static string _ecrNum;
		private static DateTime _lastCommand;
		private static bool _statusErrors;
		/// <summary>
		/// Assigned only inside Instance, so SerialPort returns null until Instance has been read.
		/// </summary>
		private static ZENNOVIKSerialPort _serPort;
		private static byte[] _initArray;
		private static byte[] _readBytes;
		private static byte[] _gpOKBytes;
		private static int _sleepPeriod;
		private static byte[] _lastComm;
		private static int _rlwp;
		private static ECRModel _ecrModel;
		private static GPMode _ecrMode;
		private static bool _log;
		private static Communication _comm;
		private static byte _crc1;
		private static byte _crc2;
		private static string _lastLabelText;
		private static List<string> _customList;
		private static CodeType _type;
		private static int _pluSize;
		private static object _obj;
		private static Module _this;
		private static ApplicationRegime _appRegime;
		private static Dictionary<int, Receipt> _list;
		/// <summary>
		/// These four fields are per instance, unlike the static fields above, so they are kept
		/// only on the object that set them.
		/// </summary>
		private int _journalFrom;
		private string _defaultVat;
		private int _journalTo;
		private int _journalPageNum;
		private static List<Article> _importErrors;
		private static Dictionary<string, Article> _currentArticleList;
		private static Dictionary<string, Article> _currentArticleInternList;
		public static Module Instance
		{
			get
			{
				// Double-checked locking: the outer test skips the lock once the instance exists,
				// and the inner test stops two racing threads from both creating it and replacing
				// the port and collections the other already handed out.
				if (Module._this == null)
				{
					lock (Module._obj)
					{
						if (Module._this == null)
						{
							Module._this = new Module();
							Module._serPort = new ZENNOVIKSerialPort();
							Module._customList = new List<string>();
							// Fixed reply sequence exposed as GP100OkBytes; the same array object
							// is returned on every read, so writing into it changes it for all
							// callers.
							Module._gpOKBytes = new byte[]
							{
								2,
								2,
								127,
								0,
								0,
								129
							};
							Module._list = new Dictionary<int, Receipt>();
							Module._importErrors = new List<Article>();
							Module._currentArticleList = new Dictionary<string, Article>();
							Module._currentArticleInternList = new Dictionary<string, Article>();
						}
					}
				}
				return Module._this;
			}
		}
		public ApplicationRegime ApplicationType
		{
			get
			{
				return Module._appRegime;
			}
			set
			{
				Module._appRegime = value;
			}
		}
		/// <summary>
		/// Returns the live dictionary itself, so callers fill and clear it in place and all see
		/// the same entries.
		/// </summary>
		public Dictionary<string, Article> CurrentArticleList
		{
			get
			{
				return Module._currentArticleList;
			}
		}
		public Dictionary<string, Article> CurrentArticleInternList
		{
			get
			{
				return Module._currentArticleInternList;
			}
		}
		public List<Article> ImportErrors
		{
			get
			{
				return Module._importErrors;
			}
		}
		public int JournalFrom
		{
			get
			{
				return this._journalFrom;
			}
			set
			{
				this._journalFrom = value;
			}
		}
		public string DefaultVAT
		{
			get
			{
				return this._defaultVat;
			}
			set
			{
				this._defaultVat = value;
			}
		}
		public int JournalTo
		{
			get
			{
				return this._journalTo;
			}
			set
			{
				this._journalTo = value;
			}
		}
		public int JournalPageNum
		{
			get
			{
				return this._journalPageNum;
			}
			set
			{
				this._journalPageNum = value;
			}
		}
		public Dictionary<int, Receipt> JournalReceiptsList
		{
			get
			{
				return Module._list;
			}
		}
		public byte[] GP100OkBytes
		{
			get
			{
				return Module._gpOKBytes;
			}
		}
		public bool LoggingEnabled
		{
			get
			{
				return Module._log;
			}
			set
			{
				Module._log = value;
			}
		}
		public int SerialPortReadTimeout
		{
			get
			{
				return Module._serPorTim;
			}
			set
			{
				Module._serPorTim = value;
			}
		}
		public int ReadLoopTimeout
		{
			get
			{
				return Module._attTim;
			}
			set
			{
				Module._attTim = value;
			}
		}
		public string PortName
		{
			get
			{
				return Module._portName;
			}
			set
			{
				Module._portName = value;
			}
		}
		public int BaudRate
		{
			get
			{
				return Module._baud;
			}
			set
			{
				Module._baud = value;
			}
		}
		public int DataBits
		{
			get
			{
				return Module._dataBits;
			}
			set
			{
				Module._dataBits = value;
			}
		}
		public Parity Parity
		{
			get
			{
				return Module._parity;
			}
			set
			{
				Module._parity = value;
			}
		}
		public Handshake Handshake
		{
			get
			{
				return Module._handshake;
			}
			set
			{
				Module._handshake = value;
			}
		}
		public StopBits StopBits
		{
			get
			{
				return Module._stopBits;
			}
			set
			{
				Module._stopBits = value;
			}
		}
		public byte ECRNumHighDigit
		{
			get
			{
				return Module._nh;
			}
		}
		public byte ECRNumLowDigit
		{
			get
			{
				return Module._nl;
			}
		}
		public string ECRNumber
		{
			get
			{
				return Module._ecrNum;
			}
			set
			{
				Module._ecrNum = value;
			}
		}
		public DateTime DateTimeOfLastCommand
		{
			get
			{
				return Module._lastCommand;
			}
			set
			{
				Module._lastCommand = value;
			}
		}
		public bool StatusErrorsVisible
		{
			get
			{
				return Module._statusErrors;
			}
			set
			{
				Module._statusErrors = value;
			}
		}
		public ZENNOVIKSerialPort SerialPort
		{
			get
			{
				return Module._serPort;
			}
		}
		public byte[] InitECR
		{
			get
			{
				return Module._initArray;
			}
			set
			{
				Module._initArray = value;
			}
		}
		public byte[] BytesReadFromSerial
		{
			get
			{
				return Module._readBytes;
			}
			set
			{
				Module._readBytes = value;
			}
		}
		public int SleepPeriod
		{
			get
			{
				return Module._sleepPeriod;
			}
			set
			{
				Module._sleepPeriod = value;
			}
		}
		public byte[] LastCommand
		{
			get
			{
				return Module._lastComm;
			}
			set
			{
				Module._lastComm = value;
			}
		}
		public int ReadLoopWaitPeriod
		{
			get
			{
				return Module._rlwp;
			}
			set
			{
				Module._rlwp = value;
			}
		}
		public ECRModel ECRModel
		{
			get
			{
				return Module._ecrModel;
			}
			set
			{
				Module._ecrModel = value;
			}
		}
		public GPMode GPMode
		{
			get
			{
				return Module._ecrMode;
			}
			set
			{
				Module._ecrMode = value;
			}
		}
		public Communication CommunicationObject
		{
			get
			{
				return Module._comm;
			}
			set
			{
				Module._comm = value;
			}
		}
		public byte CRC1
		{
			get
			{
				return Module._crc1;
			}
			set
			{
				Module._crc1 = value;
			}
		}
		public byte CRC2
		{
			get
			{
				return Module._crc2;
			}
			set
			{
				Module._crc2 = value;
			}
		}
		public string LastLabelText
		{
			get
			{
				return Module._lastLabelText;
			}
			set
			{
				Module._lastLabelText = value;
			}
		}
		public List<string> CustomList
		{
			get
			{
				return Module._customList;
			}
		}
		public CodeType EncodingType
		{
			get
			{
				return Module._type;
			}
			set
			{
				Module._type = value;
			}
		}
		public int PluSize
		{
			get
			{
				return Module._pluSize;
			}
			set
			{
				Module._pluSize = value;
			}
		}
		public event Module.PortClosedEventHandler PortClosed;
		/// <summary>
		/// Raises PortClosed only when at least one handler is attached; with none, the call does
		/// nothing.
		/// </summary>
		public void OnPortClosed(string Status)
		{
			if (this.PortClosed != null)
			{
				this.PortClosed(Status);
			}
		}
		/// <summary>
		/// The slash in a custom format is replaced by the current culture's date separator, so the
		/// output can differ between machines.
		/// </summary>
		public string FormatDate(DateTime dt)
		{
			return string.Format("{0:dd/MM/yyyy}", dt);
		}
		public string FormatDateTime(DateTime dt)
		{
			return string.Format("{0:dd/MM/yyyy HH:mm:ss}", dt);
		}
		/// <summary>
		/// By default the text is a count of hundredths: "1250" becomes 12.5 and prints as "12.50".
		/// With avoidSubstract set, "12.5" is only reformatted to "12.50". Parsing uses the current
		/// culture, and any text that fails to convert is returned unchanged.
		/// </summary>
		public string FormatPrice(string price, NumberFormatInfo format, bool avoidSubstract = false)
		{
			string result;
			try
			{
				decimal d;
				if (avoidSubstract)
				{
					d = Convert.ToDecimal(price);
				}
				else
				{
					d = Convert.ToDecimal(price) / 100m;
				}
				result = string.Format("{0:0.00}", d);
			}
			catch (Exception)
			{
				result = price;
			}
			return result;
		}
		/// <summary>
		/// Returns the digits of the value as they are, with no scaling to hundredths.
		/// </summary>
		public string FormatPrice(long price, NumberFormatInfo format)
		{
			return price.ToString();
		}
		/// <summary>
		/// Reverses FormatPrice: "12.50" becomes 1250 and then "1250". Convert.ToInt32 rounds half
		/// to even, so "12.345" gives 1234.5 and then "1234". Text that does not parse, or a result
		/// outside the int range, returns the input unchanged.
		/// </summary>
		public string FormatPriceGridToEcr(string price, NumberFormatInfo format)
		{
			string result;
			try
			{
				decimal d = Convert.ToDecimal(price) * 100m;
				result = Convert.ToInt32(d).ToString();
			}
			catch (Exception)
			{
				result = price;
			}
			return result;
		}
		/// <summary>
		/// Bit 0 is the least significant: for b = 5 (00000101), bit 2 gives true and bit 1 gives
		/// false.
		/// </summary>
		public bool GetBit(byte b, int bitNumber)
		{
			return (b & 1 << bitNumber) != 0;
		}
		public string GetBitString(byte b)
		{
			// Pads on the left to eight digits, so 5 gives "00000101".
			string text = Convert.ToString((int)b, 2);
			while (text.Length < 8)
			{
				text = "0" + text;
			}
			return text;
		}
		public string GetBitString(int b)
		{
			// Pads only to four digits: 5 gives "0101". Values above 15 come back longer, and
			// negative values give all 32 bits of two's complement.
			string text = Convert.ToString(b, 2);
			while (text.Length < 4)
			{
				text = "0" + text;
			}
			return text;
		}
		/// <summary>
		/// The whole array must equal one of the known constants. The checks run in order, the
		/// first match wins, and any other content gives "Unknown".
		/// </summary>
		public string GetResponseMessage(byte[] array)
		{
			string result;
			if (this.ByteArraysEqual(array, CommandBytes.RESPONSE_OK))
			{
				result = "OK";
			}
			else
			{
				if (this.ByteArraysEqual(array, CommandBytes.FISCAL_DAY))
				{
					result = "FiscalDay";
				}
				else
				{
					if (this.ByteArraysEqual(array, CommandBytes.BARCODE_NOT_VALID))
					{
						result = "BarcodeNotValid";
					}
					else
					{
						if (this.ByteArraysEqual(array, CommandBytes.ADVERTISEMENT_NOT_DEFINED))
						{
							result = "AdvertisementNotDefined";
						}
						else
						{
							if (this.ByteArraysEqual(array, CommandBytes.SERVICE_JUMPER))
							{
								result = "ServiceJumper";
							}
							else
							{
								result = "Unknown";
							}
						}
					}
				}
			}
			return result;
		}
		public DateTime GetDateTimeFromSpan(int seconds)
		{
			// Seconds are counted from midnight at the fixed start date built here; 90 gives
			// 00:01:30 on that day.
			DateTime dateTime = new DateTime(2000, 1, 1, 0, 0, 0);
			return dateTime.AddSeconds(seconds);
		}
		/// <summary>
		/// Two frame layouts. If the first byte is 2, byte 1 holds a one-byte length and length-1
		/// payload bytes start at index 3. For the shown OK reply {2,2,127,0,0,129}, length is 2
		/// and the payload is the single byte {0}. Otherwise bytes 1 and 2 hold a 16-bit length in
		/// machine byte order, and length-2 payload bytes start at index 4.
		/// </summary>
		public byte[] GetDataFromReceivedArray(byte[] readedbytes)
		{
			byte[] payload;
			int length;
			if (readedbytes[0] == 2)
			{
				length = readedbytes[1];
				// A length byte of 0 makes a negative size and throws, and an array shorter than
				// the stated length makes Array.Copy throw.
				payload = new byte[length - 1];
				Array.Copy(readedbytes, 3, payload, 0, length - 1);
			}
			else
			{
				length = BitConverter.ToInt16(readedbytes, 1);
				payload = new byte[length - 2];
				Array.Copy(readedbytes, 4, payload, 0, length - 2);
			}
			return payload;
		}
		public bool ByteArraysEqual(byte[] b1, byte[] b2)
		{
			bool result;
			// The same reference, including both null, counts as equal. Only after that can a
			// single null be rejected safely before the length is read.
			if (b1 == b2)
			{
				result = true;
			}
			else
			{
				if (b1 == null || b2 == null)
				{
					result = false;
				}
				else
				{
					if (b1.Length != b2.Length)
					{
						result = false;
					}
					else
					{
						// Returns false at the first differing byte without checking the rest.
						for (int i = 0; i < b1.Length; i++)
						{
							if (b1[i] != b2[i])
							{
								result = false;
								return result;
							}
						}
						result = true;
					}
				}
			}
			return result;
		}
		public string ByteArrayToString(byte[] bytes)
		{
			// Writes decimal values separated by spaces, so {2,127} gives "[ 2 127 ]". A null
			// array throws on the first read of its length.
			string text = "[ ";
			for (int i = 0; i < bytes.Length; i++)
			{
				int value = bytes[i];
				text = text + value.ToString() + " ";
			}
			return text += "]";
		}
		/// <summary>
		/// Runs before any use of Module, so the lock object exists before Instance first locks on
		/// it. ApplicationType stays UserApplication until a caller sets another regime.
		/// </summary>
		static Module()
		{
			Module._obj = new object();
			Module._this = null;
			Module._appRegime = ApplicationRegime.UserApplication;
		}
	}
}

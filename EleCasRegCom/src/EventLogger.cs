/*
 * Writes diagnostic text lines to a log file when Module.Instance.LoggingEnabled is set. Each line
 * goes to a text file in the entry assembly's directory, named with the current date, so a new
 * file starts each calendar day. Any exception raised while writing is caught and discarded, so
 * logging never interrupts the caller.
 */
using System;
using System.Reflection;
using System.IO;

namespace EleCasRegCom
{	
	public class EventLogger
	{
		public static string GetCurrentDate()
		{
			return CurrentDate();
		}
		
		public static string GetCurrentTime()
		{
			return CurrentTime();
		}
		
		public static void WriteInfoToFile(string message, bool time)
		{
			if(Module.Instance.LoggingEnabled)
			{
				try
				{			
					Assembly ass;
					ass = Assembly.GetEntryAssembly();
					string path = Path.GetDirectoryName(ass.Location);
			
					// FileMode.Append creates the file if it does not exist and writes at its end.
					FileStream log = new FileStream(path+"\\BrarilorLogECR"+CurrentDate()+".inf.txt",
						FileMode.Append, FileAccess.Write);
					StreamWriter sw = new StreamWriter(log);
					// When time is true, the message is prefixed with the timestamp down to
					// milliseconds, followed by three spaces.
					if(time)
						sw.WriteLine(DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss:fff")+"   "+message);
					else
						sw.WriteLine(message);
					sw.Close();
					log.Close();
				}
				catch(Exception)
				{
				}
			}
		}
		
		private static string CurrentDate()
		{
			DateTime now = System.DateTime.Now;
			// Builds a yyyyMMdd stamp by padding single digits; month 3 becomes "03", and day 12
			// stays "12".
			return ""+now.Year+(now.Month < 10 ? "0"+now.Month : now.Month+"")+(now.Day < 10 ? "0"+now.Day : now.Day+"");
		}
		
		private static string CurrentTime()
		{
			DateTime now = System.DateTime.Now;
			// Builds HHmmss in the same way; hour 9, minute 5 and second 30 give "090530".
			return ""+(now.Hour < 10 ? "0"+now.Hour : now.Hour+"")+(now.Minute < 10 ? "0"+now.Minute : now.Minute+"")+(now.Second < 10 ? "0"+now.Second : now.Second+"");
		}
	}
}

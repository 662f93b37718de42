/*
 * Event argument classes that report the outcome of a command. Each one carries the CommandType
 * and its Status, plus a payload: a byte array and/or a string, lists of either, or a single
 * integer. Constructors that receive no byte or list payload store an empty array or list in its
 * place. The getters return the stored references directly, so every handler shares the same array
 * or list objects.
 */
using System;
using System.Collections.Generic;

namespace EleCasRegCom
{	
	/// <summary>
	/// Result of one command, carrying raw bytes, a string, or both.
	/// </summary>
	public class RREventArgs : EventArgs
	{
		private CommandType ct;
		private Status last;
		private byte[] bArr;
		private string sArr;
		
		/// <summary>
		/// RecievedString stays null when this constructor is used.
		/// </summary>
		public RREventArgs(byte[] bytes, Status lastStat , CommandType type)
		{
			ct = type;
			last = lastStat;
			bArr = bytes;
		}
		
		public RREventArgs(string result, Status lastStat , CommandType type)
		{
			ct = type;
			last = lastStat;
			// Stores an empty array, so RecievedBytes is not null for a string-only result.
			bArr = new byte[0];
			sArr = result;
		}

		public RREventArgs(byte[] bytes, string result, Status lastStat , CommandType type)
		{
			ct = type;
			last = lastStat;
			bArr = bytes;
			sArr = result;
		}
		
		public string RecievedString
		{
			get
			{
				return sArr;
			}
		}
		
		public byte[] RecievedBytes
		{
			get
			{
				return bArr;
			}
		}
		
		public Status CommandStatus
		{
			get
			{
				return last;
			}
		}
		
		public CommandType CommandType
		{
			get
			{
				return ct;
			}
		}	
	}
	
	/// <summary>
	/// List form of RREventArgs, used when a command yields several byte arrays or strings.
	/// </summary>
	public class RRListEventArgs : EventArgs
	{
		private CommandType ct;
		private Status last;
		private List<byte[]> bArr;
		private List<string> sArr;
		
		public RRListEventArgs(List<byte[]> bytes, Status lastStat , CommandType type)
		{
			ct = type;
			last = lastStat;
			bArr = bytes;
			// Stores an empty list, so RecievedStrings can be enumerated without a null check.
			sArr = new List<string>();
		}
		
		public RRListEventArgs(List<string> results, Status lastStat , CommandType type)
		{
			ct = type;
			last = lastStat;
			// Stores an empty list for the same reason when only strings are supplied.
			bArr = new List<byte[]>();
			sArr = results;
		}

		public RRListEventArgs(List<byte[]> bytes, List<string> results, Status lastStat , CommandType type)
		{
			ct = type;
			last = lastStat;
			bArr = bytes;
			sArr = results;
		}
		
		public List<string> RecievedStrings
		{
			get
			{
				return sArr;
			}
		}
		
		public List<byte[]> RecievedBytes
		{
			get
			{
				return bArr;
			}
		}
		
		public Status CommandStatus
		{
			get
			{
				return last;
			}
		}
		
		public CommandType CommandType
		{
			get
			{
				return ct;
			}
		}	
	}
	
	/// <summary>
	/// Reports a command result as one integer instead of data; its meaning is set by whoever
	/// raises the event.
	/// </summary>
	public class CommExeEventArgs : EventArgs
	{
		private CommandType ct;
		private Status last;
		private int num;
		
		public CommExeEventArgs(int number, Status lastStat , CommandType type)
		{
			ct = type;
			last = lastStat;
			num = number;
		}
		
		public int Number
		{
			get
			{
				return num;
			}
		}
		
		public Status CommandStatus
		{
			get
			{
				return last;
			}
		}
		
		public CommandType CommandType
		{
			get
			{
				return ct;
			}
		}	
	}
}

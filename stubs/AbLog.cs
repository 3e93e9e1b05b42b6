/*
 * Stand-in for the maker's AbLog library, which no registry serves: one log that writes its items
 * to a file in the program's data folder and keeps the last items in memory for bug reports.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using AbCommons.Helper;
using AbCommons.Models;
using AbLog.Enumerations;
using AbLog.Interfaces;
using AbLog.Model;
using AbLog.Models;

namespace AbLog.Enumerations
{
	/// <summary>
	/// How much of the log is echoed to the trace listeners; the file gets every item.
	/// </summary>
	public enum AbLogLevel { Silent, Error, Info }
}

namespace AbLog.Interfaces
{
	public interface IAbLog
	{
		string LogFilePath { get; }
		void Info(string message);
		void Error(Exception exception);
		List<LogItem> FetchBufferedLogItems();
	}
}

namespace AbLog.Model
{
	public class LogItem
	{
		public DateTime Time { get; set; }
		public AbLogLevel Level { get; set; }
		public string Message { get; set; }

		public override string ToString()
		{
			return Time.ToString("s") + " " + Level + " " + Message;
		}
	}
}

namespace AbLog.Models
{
	/// <summary>
	/// Appends lines to one log file.
	/// </summary>
	public class LogFile
	{
		public string Path { get; }

		public LogFile(string path)
		{
			Path = path;
		}

		public void Write(string line)
		{
			File.AppendAllText(Path, line + Environment.NewLine);
		}
	}
}

namespace AbLog
{
	public class Log : IAbLog
	{
		public static Log Instance { get; } = new Log();

		private readonly object _lock = new object();
		private readonly Queue<LogItem> _buffer = new Queue<LogItem>();
		private LogFile _file;
		private AbLogLevel _level = AbLogLevel.Silent;
		private int _bufferSize = 50;

		public string LogFilePath => _file?.Path;

		/// <summary>
		/// Opens the log file (by default "log.txt" in the program's data folder) and keeps the
		/// last bufferSize items in memory.
		/// </summary>
		public void Startup(AppInformation appInformation, AbLogLevel level, string logFilePath, int bufferSize)
		{
			_file = new LogFile(logFilePath ?? Path.Combine(ApplicationHelper.GetApplicationDataPath(appInformation.AppName), "log.txt"));
			_level = level;
			_bufferSize = bufferSize;
			Info("Startup " + appInformation.AppName + " " + appInformation.Version);
		}

		public void Info(string message)
		{
			Add(AbLogLevel.Info, message);
		}

		public void Error(Exception exception)
		{
			Add(AbLogLevel.Error, exception.ToString());
		}

		public void Shutdown()
		{
			Info("Shutdown");
			_file = null;
		}

		public List<LogItem> FetchBufferedLogItems()
		{
			lock (_lock) { return new List<LogItem>(_buffer); }
		}

		private void Add(AbLogLevel level, string message)
		{
			var item = new LogItem { Time = DateTime.Now, Level = level, Message = message };
			lock (_lock)
			{
				_buffer.Enqueue(item);
				while (_buffer.Count > _bufferSize) { _buffer.Dequeue(); }
				_file?.Write(item.ToString());
			}
			if (level <= _level) { Trace.WriteLine(item.ToString()); }
		}
	}
}

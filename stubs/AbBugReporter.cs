/*
 * Stand-in for the maker's AbBugReporter library, which no registry serves: it builds a plain-text
 * bug report, shows it, saves it beside the log and ends the program when asked to. Nothing is sent.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.ExceptionServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Threading;
using AbCommons.Models;
using AbLog.Interfaces;
using AbLog.Model;

namespace AbBugReporter.Interfaces
{
	/// <summary>
	/// One handler for each unhandled-exception source that AbBugReporterDefault subscribes.
	/// </summary>
	public interface IExceptionHandler
	{
		void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e);
		void Dispatcher_UnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e);
		void TaskScheduler_UnobservedTaskException(object sender, UnobservedTaskExceptionEventArgs e);
		void Application_ThreadException(object sender, ThreadExceptionEventArgs e);
		void CurrentDomainOnFirstChanceException(object sender, FirstChanceExceptionEventArgs e);
	}
}

namespace AbBugReporter
{
	public static class BugReporter
	{
		public static bool ExitAfterBugReport { get; set; }

		public static string CreateBugReport(AppInformation appInformation, Exception exception, List<LogItem> logItems, string email, string installationId, string userId, string languageName)
		{
			var report = new StringBuilder();
			report.AppendLine("Bug report " + DateTime.Now.ToString("s"));
			report.AppendLine("Program: " + appInformation?.AppName + " " + appInformation?.Version + " (" + appInformation?.AppId + ")");
			report.AppendLine("User: " + userId + " " + email + ", installation " + installationId + ", language " + languageName);
			report.AppendLine(exception?.ToString());
			report.AppendLine("Log:");
			foreach (LogItem item in logItems ?? new List<LogItem>()) { report.AppendLine(item.ToString()); }
			return report.ToString();
		}

		public static void ShowBugReporterPopup(string report, IAbLog logger)
		{
			string folder = (logger?.LogFilePath != null) ? Path.GetDirectoryName(logger.LogFilePath) : Path.GetTempPath();
			File.WriteAllText(Path.Combine(folder, "bugreport-" + DateTime.Now.ToString("yyyyMMdd-HHmmss") + ".txt"), report);
			System.Windows.Forms.MessageBox.Show(report, "Bug report");
			if (ExitAfterBugReport) { Environment.Exit(1); }
		}
	}
}

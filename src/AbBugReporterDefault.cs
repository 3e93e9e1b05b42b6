/*
 * Routes every unhandled-exception source of a WPF process to a bug-reporting handler.
 * GetDefaultExceptionHandler wraps a callback and an optional logger into the default handler.
 * SetupExceptionHandling then subscribes that handler and sets BugReporter's static exit flag, and
 * AbstractApplication calls the two in that order.
 */
using System;
using System.Windows.Threading;

using AbBugReporter;
using AbBugReporter.Interfaces;
using MinoDor.Model;
using AbLog.Interfaces;

namespace MinoDor
{
	/// <summary>
	/// The bugReporterDefault class sets up the exception handling with all necessary events to report them to the bugreporter.
	/// </summary>
	public class AbBugReporterDefault
	{
		/// <summary>
		/// Callback signature handed to DefaultExceptionHandler, which receives the exception to
		/// report.
		/// </summary>
		public delegate void ShowBugReporter(Exception exception);

		/// <summary>
		/// Registers all event handlers for bugreporting.
		/// </summary>
		/// <param name="application">The instance of the application.</param>
		/// <param name="handler">The instance of the exception handler.</param>
		/// <param name="exitAfterBugReport">Whether or not the application should be shut down when an exception is thrown.</param>
		public static void SetupExceptionHandling(System.Windows.Application application, IExceptionHandler handler, bool exitAfterBugReport = true)
		{
			// These are process-wide or static events, so each call adds one more subscription per
			// source.
			AppDomain.CurrentDomain.UnhandledException   += handler.CurrentDomain_UnhandledException;
			application.Dispatcher.UnhandledException    += handler.Dispatcher_UnhandledException;
			System.Threading.Tasks.TaskScheduler.UnobservedTaskException += handler.TaskScheduler_UnobservedTaskException;
			System.Windows.Forms.Application.ThreadException += handler.Application_ThreadException;
			// FirstChanceException is raised for every thrown exception before any catch block
			// runs, including exceptions that are caught later.
			AppDomain.CurrentDomain.FirstChanceException += handler.CurrentDomainOnFirstChanceException;
			BugReporter.ExitAfterBugReport = exitAfterBugReport;
		}

		/// <summary>
		/// Returns an instance of default exception handler that will be used to create bug reports.
		/// </summary>
		/// <param name="action">The method that will be executed if a bug report should be made.</param>
		/// <param name="logger">Logger that can fetch buffered log item to share within the bugreport.</param>
		/// <returns>The instance of the default exception handler.</returns>
		public static IExceptionHandler GetDefaultExceptionHandler(ShowBugReporter action, IAbLog logger = null)
		{
			return new DefaultExceptionHandler(action, logger);
		}
	}
}

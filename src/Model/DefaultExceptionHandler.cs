/*
 * The default exception handler that AbBugReporterDefault.GetDefaultExceptionHandler returns. Every
 * unhandled-exception source hands its exception to the bug-reporter callback; first-chance
 * exceptions, which also fire for exceptions that are caught, are only logged.
 */
using System;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Threading;

using AbBugReporter.Interfaces;
using AbLog.Interfaces;

namespace MinoDor.Model
{
	/// <summary>
	/// Hands unhandled exceptions of all sources to the bug reporter.
	/// </summary>
	public class DefaultExceptionHandler : IExceptionHandler
	{
		private readonly AbBugReporterDefault.ShowBugReporter _action;
		private readonly IAbLog _logger;

		public DefaultExceptionHandler(AbBugReporterDefault.ShowBugReporter action, IAbLog logger)
		{
			_action = action;
			_logger = logger;
		}

		public void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
		{
			_action(e.ExceptionObject as Exception);
		}

		public void Dispatcher_UnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
		{
			e.Handled = true;
			_action(e.Exception);
		}

		public void TaskScheduler_UnobservedTaskException(object sender, UnobservedTaskExceptionEventArgs e)
		{
			e.SetObserved();
			_action(e.Exception);
		}

		public void Application_ThreadException(object sender, ThreadExceptionEventArgs e)
		{
			_action(e.Exception);
		}

		public void CurrentDomainOnFirstChanceException(object sender, FirstChanceExceptionEventArgs e)
		{
			_logger?.Info("First chance exception: " + e.Exception.Message);
		}
	}
}

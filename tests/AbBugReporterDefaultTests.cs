/*
 * Tests that the default exception handler hands unhandled exceptions to the bug reporter and
 * only logs first-chance ones.
 */
using System;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Threading.Tasks;
using AbBugReporter.Interfaces;
using AbLog;
using Xunit;

namespace MinoDor.Tests
{
	/// <summary>
	/// Checks that the default exception handler sends domain, thread and unobserved-task
	/// exceptions to the reporting callback, and that a first-chance exception only reaches the
	/// shared log.
	/// </summary>
	public class AbBugReporterDefaultTests
	{
		[Fact]
		public void DefaultExceptionHandler_ReportsUnhandledExceptionsOnly()
		{
			var reported = new List<Exception>();
			// The list's Add method is the reporting callback, so the list records exactly what
			// the handler reports, in call order.
			IExceptionHandler handler = AbBugReporterDefault.GetDefaultExceptionHandler(reported.Add, Log.Instance);
			var domainException = new InvalidOperationException("domain");
			var threadException = new InvalidOperationException("thread");
			var taskException = new AggregateException(new InvalidOperationException("task"));
			// The event args are kept so the test can check afterwards whether the handler marked
			// the task exception observed.
			var taskArgs = new UnobservedTaskExceptionEventArgs(taskException);

			handler.CurrentDomain_UnhandledException(this, new UnhandledExceptionEventArgs(domainException, true));
			handler.Application_ThreadException(this, new ThreadExceptionEventArgs(threadException));
			handler.TaskScheduler_UnobservedTaskException(this, taskArgs);
			handler.CurrentDomainOnFirstChanceException(this, new FirstChanceExceptionEventArgs(new InvalidOperationException("caught")));

			// The order must match the calls, and the task entry is the AggregateException itself,
			// not its inner exception.
			Assert.Equal(new Exception[] { domainException, threadException, taskException }, reported);
			Assert.True(taskArgs.Observed);
			// Log.Instance is shared, so this only requires that some buffered entry mentions
			// "caught".
			Assert.Contains(Log.Instance.FetchBufferedLogItems(), item => item.Message.Contains("caught"));
		}
	}
}

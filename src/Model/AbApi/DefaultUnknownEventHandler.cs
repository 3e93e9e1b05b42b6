/*
 * Handles an event whose name the program does not know: it is only logged.
 */
using AbApi.Interfaces;
using AbApi.Models;
using AbLog.Interfaces;

namespace MinoDor.Model.AbApi
{
	/// <summary>
	/// Logs an unknown event.
	/// </summary>
	public class DefaultUnknownEventHandler : IAbApiEventHandler
	{
		public void Execute(string data, AbApiRequestSettings settings, IAbLog logger)
		{
			logger?.Info("Unknown API event: " + data);
		}
	}
}

/*
 * Handles DebugInfoDetected: the server's debug information is only logged.
 */
using AbApi.Interfaces;
using AbApi.Models;
using AbLog.Interfaces;

namespace MinoDor.Model.AbApi
{
	/// <summary>
	/// Logs the debug information.
	/// </summary>
	public class DefaultDebugInfoHandler : IAbApiEventHandler
	{
		public void Execute(string data, AbApiRequestSettings settings, IAbLog logger)
		{
			logger?.Info("Debug info: " + data);
		}
	}
}

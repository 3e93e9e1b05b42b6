/*
 * Handles NoConnectivityDiscovered, raised when the product-info server gave no answer: it is only
 * logged.
 */
using AbApi.Interfaces;
using AbApi.Models;
using AbLog.Interfaces;

namespace MinoDor.Model.AbApi
{
	/// <summary>
	/// Logs that the server could not be reached.
	/// </summary>
	public class DefaultNoConnectivityDiscoveredHandler : IAbApiEventHandler
	{
		public void Execute(string data, AbApiRequestSettings settings, IAbLog logger)
		{
			logger?.Info("No connectivity to " + data);
		}
	}
}

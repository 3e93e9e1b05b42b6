/*
 * Handles AnalyticsSaved, the server's confirmation that the analytics were stored: it is only
 * logged.
 */
using AbApi.Interfaces;
using AbApi.Models;
using AbLog.Interfaces;

namespace MinoDor.Model.AbApi
{
	/// <summary>
	/// Logs that the analytics were saved.
	/// </summary>
	public class DefaultAnalyticsSavedHandler : IAbApiEventHandler
	{
		public void Execute(string data, AbApiRequestSettings settings, IAbLog logger)
		{
			logger?.Info("Analytics saved: " + data);
		}
	}
}

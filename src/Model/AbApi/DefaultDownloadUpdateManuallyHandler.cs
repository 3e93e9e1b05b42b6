/*
 * Handles the DownloadUpdateManually event: its data is the address of the download page, which is
 * opened in the default browser.
 */
using System.Diagnostics;
using AbApi.Interfaces;
using AbApi.Models;
using AbLog.Interfaces;

namespace MinoDor.Model.AbApi
{
	/// <summary>
	/// Opens the page where the update can be downloaded by hand.
	/// </summary>
	public class DefaultDownloadUpdateManuallyHandler : IAbApiEventHandler
	{
		public void Execute(string data, AbApiRequestSettings settings, IAbLog logger)
		{
			logger?.Info("Opening manual download page " + data);
			Process.Start(data);
		}
	}
}

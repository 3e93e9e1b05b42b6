/*
 * Handles the DownloadUpdate event: its data is the address of the new setup, which is downloaded
 * into the temporary folder and started.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using AbApi.Interfaces;
using AbApi.Models;
using AbLog.Interfaces;

namespace MinoDor.Model.AbApi
{
	/// <summary>
	/// Downloads the update and starts it.
	/// </summary>
	public class DefaultDownloadUpdateHandler : IAbApiEventHandler
	{
		public void Execute(string data, AbApiRequestSettings settings, IAbLog logger)
		{
			string setupPath = Path.Combine(Path.GetTempPath(), Path.GetFileName(new Uri(data).LocalPath));
			logger?.Info("Downloading update " + data + " to " + setupPath);
			using (var client = new WebClient()) { client.DownloadFile(data, setupPath); }
			Process.Start(setupPath);
		}
	}
}

/*
 * Handles InfoFileUpdate: its data becomes the info file in the application's data folder.
 */
using System.IO;
using AbCommons.Helper;
using AbApi.Interfaces;
using AbApi.Models;
using AbLog.Interfaces;

namespace MinoDor.Model.AbApi
{
	/// <summary>
	/// Writes the info file.
	/// </summary>
	public class DefaultInfoFileUpdateHandler : IAbApiEventHandler
	{
		public void Execute(string data, AbApiRequestSettings settings, IAbLog logger)
		{
			string path = Path.Combine(ApplicationHelper.GetApplicationDataPath(settings.RequestSettings["appName"]), "info.txt");
			File.WriteAllText(path, data);
			logger?.Info("Info file updated: " + path);
		}
	}
}

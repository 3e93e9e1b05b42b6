/*
 * Handles LangDownload: its data is a language file, which is saved in the language folder where
 * LanguageHelper finds it on the next start.
 */
using System.IO;
using AbLanguage;
using AbLanguage.Model;
using Newtonsoft.Json;
using AbApi.Interfaces;
using AbApi.Models;
using AbLog.Interfaces;

namespace MinoDor.Model.AbApi
{
	/// <summary>
	/// Saves a downloaded language file.
	/// </summary>
	public class DefaultLangDownloadHandler : IAbApiEventHandler
	{
		public void Execute(string data, AbApiRequestSettings settings, IAbLog logger)
		{
			LanguageMeta language = JsonConvert.DeserializeObject<LanguageMeta>(data);
			string path = Path.Combine(LanguageHelper.GetLanguageFolder(settings.RequestSettings["appName"]), language.LanguageName + ".json");
			File.WriteAllText(path, data);
			logger?.Info("Language saved: " + path);
		}
	}
}

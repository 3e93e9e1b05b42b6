/*
 * Stand-in for the maker's AbLanguage library, which no registry serves: it knows English and every
 * language file (LanguageMeta as JSON) saved in the program's "Languages" folder, and selects one.
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using AbCommons.Helper;
using AbLanguage.Model;
using Newtonsoft.Json;

namespace AbLanguage.Model
{
	public class LanguageMeta
	{
		public string LanguageName { get; set; }
		public float Version { get; set; }

		/// <summary>
		/// The neutral culture whose English name is the language's name, or null.
		/// </summary>
		[JsonIgnore]
		public CultureInfo CultureInfo => CultureInfo.GetCultures(CultureTypes.NeutralCultures).FirstOrDefault(culture => culture.EnglishName == LanguageName);
	}
}

namespace AbLanguage
{
	public class LanguageHelper
	{
		public static LanguageHelper Instance { get; } = new LanguageHelper();

		public List<LanguageMeta> Languages { get; private set; } = new List<LanguageMeta>();
		public LanguageMeta SelectedLanguage { get; private set; }

		/// <summary>
		/// The folder that holds the language files of the program (named as its executable).
		/// </summary>
		public static string GetLanguageFolder(string appName)
		{
			return Directory.CreateDirectory(Path.Combine(ApplicationHelper.GetApplicationDataPath(appName), "Languages")).FullName;
		}

		/// <summary>
		/// Selects the named language, falling back to English when it is unknown or not given.
		/// </summary>
		public Task<LanguageMeta> Init(string language)
		{
			return Task.Run(() =>
			{
				var languages = new List<LanguageMeta> { new LanguageMeta { LanguageName = "English", Version = 1 } };
				foreach (string file in Directory.GetFiles(GetLanguageFolder(Assembly.GetEntryAssembly().GetName().Name), "*.json"))
				{
					LanguageMeta meta = JsonConvert.DeserializeObject<LanguageMeta>(File.ReadAllText(file));
					languages.RemoveAll(known => known.LanguageName == meta.LanguageName);
					languages.Add(meta);
				}
				Languages = languages;
				SelectedLanguage = languages.FirstOrDefault(meta => meta.LanguageName == language) ?? languages.First(meta => meta.LanguageName == "English");
				return SelectedLanguage;
			});
		}
	}
}

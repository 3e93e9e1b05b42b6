/*
 * Builds the product-info request for the web API and wires it to a standard set of response
 * handlers. GetDefaultAbApiCall combines the two parts. DefaultRequestSettings first takes the
 * latest installation date from RetrieveUpdateInstallDate. It passes that date, with the app and
 * language data, to the NameValueCollection builder, which validates its input before adding any
 * pair. The result is then wrapped with the user id and email. GetDefaultAbApiEventHandlers
 * supplies a fresh map from response event to handler on every call, and all members are static
 * with no shared state.
 */
using AbApi.Helper;
using AbApi.Interfaces;
using AbApi.Model.DefaultActions;
using AbApi.Models;
using AbCommons.Collections;
using AbCommons.Helper;
using AbCommons.Models;
using MinoDor.Model.AbApi;
using AbLog.Interfaces;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;

namespace MinoDor
{
	/// <summary>
	/// Sets up the default API Call with default handlers.
	/// </summary>
	public class AbApiDefault
	{
		/// <summary>
		/// Return a default API Call with new AbApiRequestSettings and supported global handlers.
		/// </summary>
		/// <param name="appInformation">Information about the version of the application: AppName, Version, AppId...</param>
		/// <param name="installationDates">List of installation names and dates.</param>
		/// <param name="userId">User's ID for the web service</param>
		/// <param name="userEmail">User's email for the web service</param>
		/// <param name="selectedLanguage">Name of the current language.</param>
		/// <param name="supportedLanguages">List of supported languages.</param>
		/// <param name="logger">The logger implementation to use. Plugged values will be logged by using the specific log level</param>
		/// <param name="disableUpdateCheck">Should the check for updates be disabled.</param>
		/// <returns>The initiated instance of the AbApiCall.</returns>
		/// <exception cref="ArgumentNullException"></exception>
		public static AbApiCall GetDefaultAbApiCall(AppInformation appInformation, SerializableDictionary<string, DateTime> installationDates, string userId, string userEmail, string selectedLanguage, Dictionary<string, float> supportedLanguages, IAbLog logger = null, bool disableUpdateCheck = false)
		{
			// The logger and the update-check switch go to the constructor, and settings and
			// handlers are set through the object initializer. A validation failure in
			// DefaultRequestSettings throws out of this method, so no call object is returned.
			return new AbApiCall(logger, disableUpdateCheck)
			{
				Settings = DefaultRequestSettings(appInformation, installationDates, userId, userEmail, selectedLanguage, supportedLanguages),
				ResponseExecution = new AbApiResponseExecution(GetDefaultAbApiEventHandlers())
			};
		}

		/// <summary>
		/// Returns a list of available standard event Handlers.
		/// </summary>
		/// <returns>The standard handlers by event.</returns>
		public static Dictionary<ApiEventHandler, IAbApiEventHandler> GetDefaultAbApiEventHandlers()
		{
			// Each call creates new handler instances in a new dictionary, so a caller may add,
			// replace or remove entries without affecting anyone else. The map holds eleven
			// events, and AbstractApplication.GetAbApiEventHandlers returns it unchanged unless
			// overridden.
			return new Dictionary<ApiEventHandler, IAbApiEventHandler>()
			{
				{ ApiEventHandler.DownloadUpdate              , new DefaultDownloadUpdateHandler() },
				{ ApiEventHandler.DownloadUpdateManually      , new DefaultDownloadUpdateManuallyHandler() },
				{ ApiEventHandler.UnknownEvent                , new DefaultUnknownEventHandler() },
				{ ApiEventHandler.NoConnectivityDiscovered    , new DefaultNoConnectivityDiscoveredHandler() },
				{ ApiEventHandler.AnalyticsSaved              , new DefaultAnalyticsSavedHandler() },
				{ ApiEventHandler.InfoFileUpdate              , new DefaultInfoFileUpdateHandler() },
				{ ApiEventHandler.LangDownload                , new DefaultLangDownloadHandler() },
				{ ApiEventHandler.MaintenanceModeDetected     , new DefaultMaintenanceModeDetectedHandler() },
				{ ApiEventHandler.PromotionsDetected          , new DefaultPromotionsHandler() },
				{ ApiEventHandler.TextMessageUpdate           , new DefaultTextMessageHandler() },
				{ ApiEventHandler.DebugInfoDetected           , new DefaultDebugInfoHandler() }
			};
		}

		/// <summary>
		/// Creates a new instance of AbApiRequestSettings based on the parameters provided.
		/// </summary>
		/// <param name="appInformation">Information about the version of the application: AppName, Version, AppId...</param>
		/// <param name="installationDates">List of installation names and dates.</param>
		/// <param name="userId">User's ID for the web service</param>
		/// <param name="userEmail">User's email for the web service</param>
		/// <param name="selectedLanguage">Name of the current language.</param>
		/// <param name="supportedLanguages">List of supported languages.</param>
		/// <param name="sendAnalyticsWithoutTimeRestrictions">If this is set to true, the application will send an analytics packet on each execution and not only on the first per day.</param>
		/// <returns>The initiated instance of the AbApiRequestSettings.</returns>
		/// <exception cref="ArgumentNullException"></exception>
		public static AbApiRequestSettings DefaultRequestSettings(AppInformation appInformation, SerializableDictionary<string, DateTime> installationDates, string userId, string userEmail, string selectedLanguage, Dictionary<string, float> supportedLanguages, bool sendAnalyticsWithoutTimeRestrictions = false)
		{
			// RetrieveUpdateInstallDate returns DateTime.MinValue when the dictionary is null or
			// empty. That is passed on as null, so the inner builder falls back to the current time.
			DateTime installDate = RetrieveUpdateInstallDate(installationDates);
			return new AbApiRequestSettings(DefaultRequestSettings(appInformation, selectedLanguage, supportedLanguages, installDate == DateTime.MinValue ? (DateTime?)null : installDate), userId, userEmail);
		}

		/// <summary>
		/// Creates a new nameValueCollection that contains all needed informations for the product info request.
		/// </summary>
		/// <param name="appInformation">Information about the version of the application: AppName, Version, AppId...</param>
		/// <param name="selectedLanguage">Name of the current language.</param>
		/// <param name="supportedLanguages">List of supported languages.</param>
		/// <param name="installDate">Date of the latest installation; the current time is used if none is provided.</param>
		/// <returns>The initiated request settings.</returns>
		/// <exception cref="ArgumentNullException"></exception>
		public static NameValueCollection DefaultRequestSettings(AppInformation appInformation, string selectedLanguage, Dictionary<string, float> supportedLanguages, DateTime? installDate = null)
		{
			// Validation runs before anything is built. A missing app name, id, version, current
			// language or language list throws ArgumentNullException, even when the value is only
			// empty or whitespace rather than null.
			ValidateDefaultRequestSettings(appInformation, selectedLanguage, supportedLanguages);
			var requestSettings = new NameValueCollection();
			// The method key selects the product-info request; the remaining pairs describe the
			// app, its feature flags, the environment and the languages.
			requestSettings.Add("method", "productInfo");
			requestSettings.Add("appName", appInformation.AppName);
			requestSettings.Add("appId", appInformation.AppId);
			requestSettings.Add("appVersion", appInformation.Version);
			// Flags are sent through ToString, so the boolean tip-screen and expiry flags appear
			// as "True" or "False".
			requestSettings.Add("feat_adv", appInformation.Features.Advertisements.ToString());
			requestSettings.Add("feat_reg", appInformation.Features.LiteRegistration.ToString());
			requestSettings.Add("feat_tip", appInformation.Features.TipScreen.ToString());
			requestSettings.Add("feat_exp", appInformation.Features.Expires.ToString());

			// Optional values are added only when non-empty, so the server sees the key absent
			// rather than blank.
			if (!String.IsNullOrEmpty(appInformation.Year)) { requestSettings.Add("year", appInformation.Year); }
			if (!String.IsNullOrEmpty(appInformation.BuildNumber)) { requestSettings.Add("build", appInformation.BuildNumber); }
			if (!String.IsNullOrEmpty(appInformation.Affiliate)) { requestSettings.Add("affiliate", appInformation.Affiliate); }
			if (!String.IsNullOrEmpty(selectedLanguage)) { requestSettings.Add("lang", selectedLanguage); }

			// Validation requires at least one language, so this string always has text and
			// "langs" is always added.
			string supportedLanguage = GenerateSupportedLanguageString(supportedLanguages);
			if (!string.IsNullOrWhiteSpace(supportedLanguage)) { requestSettings.Add("langs", supportedLanguage); }

			// An affiliate of "cd" in any letter case gets a fixed install time span of 100
			// instead of the measured day count.
			if ((appInformation.Affiliate != null) && (appInformation.Affiliate.ToLowerInvariant() == "cd"))
			{
				requestSettings.Add("installtimespan", "100");
			}
			else
			{
				// A null installDate counts as installed right now, which gives a span of 0.
				if (installDate == null)
				{
					installDate = DateTime.Now;
				}
				TimeSpan installDiff = DateTime.Now - installDate.Value;
				// The "%d" format writes only the whole-day component: an install 3 days and 5
				// hours ago gives "3".
				requestSettings.Add("installtimespan", installDiff.ToString(@"%d"));
			}

			// bit is "64" when is64bit reports true, otherwise "32".
			requestSettings.Add("os", WindowsVersionHelper.VersionString);
			requestSettings.Add("bit", WindowsVersionHelper.is64bit() ? "64" : "32");
			return requestSettings;
		}

		/// <summary>
		/// A null appInformation makes the first check true through the null-conditional. It is
		/// reported as ArgumentNullException under that parameter name instead of causing a
		/// NullReferenceException.
		/// </summary>
		private static void ValidateDefaultRequestSettings(AppInformation appInformation, string selectedLanguage, Dictionary<string, float> supportedLanguages)
		{
			if (string.IsNullOrWhiteSpace(appInformation?.AppName) || string.IsNullOrWhiteSpace(appInformation.Version) || string.IsNullOrWhiteSpace(appInformation.AppId)) { throw new ArgumentNullException(nameof(appInformation), "No appname, appId or version provided"); }
			if (string.IsNullOrWhiteSpace(selectedLanguage)) { throw new ArgumentNullException(nameof(selectedLanguage), "No current language provided"); }
			if ((supportedLanguages == null) || (supportedLanguages.Count == 0)) { throw new ArgumentNullException(nameof(supportedLanguages), "No list of supported languages provided"); }
		}

		/// <summary>
		/// Joins the languages as "name,value" pairs separated by semicolons, in the dictionary's
		/// enumeration order: {English: 2, German: 3} gives "English,2;German,3". The first-entry
		/// flag keeps a separator from appearing before the first pair.
		/// </summary>
		private static string GenerateSupportedLanguageString(Dictionary<string, float> languages)
		{
			string result               = string.Empty;
			bool   languageIsFirstEntry = true;
			foreach (KeyValuePair<string, float> language in languages)
			{
				if (!languageIsFirstEntry) { result += ";"; }
				else { languageIsFirstEntry = false; }
				result += language.Key + "," + language.Value;
				if (language.Key.ToLower().Contains("AbCore".ToLower())) { result += ";" + language.Key + "," + language.Value; }
			}
			return result;
		}

		/// <summary>
		/// Gets the latest date of the provided installation dates.
		/// </summary>
		/// <param name="dates">List of installation names and dates.</param>
		/// <returns>The latest date of an installation or minimum value of DateTime if no entry was provided.</returns>
		public static DateTime RetrieveUpdateInstallDate(SerializableDictionary<string, DateTime> dates)
		{
			// Starts from DateTime.MinValue so any stored date wins; with two entries the later
			// date is returned. A null or empty dictionary returns MinValue.
			DateTime result = DateTime.MinValue;
			if (dates == null) { return result; }
			foreach (KeyValuePair<string, DateTime> d in dates) { if (d.Value > result) { result = d.Value; } }
			return result;
		}
	}
}

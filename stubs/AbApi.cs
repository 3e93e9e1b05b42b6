/*
 * Stand-in for the maker's AbApi library, whose product-info server can't be had here. Call() posts
 * the request pairs, user id and email to the URL in the program's setting "AbApiUrl" (App.config),
 * reads the answer as a JSON list of {"event": name, "data": text} and hands each event to its
 * handler: an unknown name to UnknownEvent, no answer to NoConnectivityDiscovered.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Configuration;
using System.Net;
using System.Text;
using AbApi.Interfaces;
using AbApi.Model.DefaultActions;
using AbApi.Models;
using AbLog.Interfaces;
using Newtonsoft.Json.Linq;

namespace AbApi.Model.DefaultActions
{
	public enum ApiEventHandler
	{
		DownloadUpdate, DownloadUpdateManually, UnknownEvent, NoConnectivityDiscovered, AnalyticsSaved, InfoFileUpdate,
		LangDownload, MaintenanceModeDetected, PromotionsDetected, TextMessageUpdate, DebugInfoDetected
	}
}

namespace AbApi.Interfaces
{
	public interface IAbApiEventHandler
	{
		/// <summary>
		/// Runs the event with its data; settings are those the request was sent with.
		/// </summary>
		void Execute(string data, AbApiRequestSettings settings, IAbLog logger);
	}
}

namespace AbApi.Models
{
	public class AbApiRequestSettings
	{
		public NameValueCollection RequestSettings { get; }
		public string UserId { get; }
		public string Email { get; }

		public AbApiRequestSettings(NameValueCollection requestSettings, string userId, string email)
		{
			RequestSettings = requestSettings;
			UserId = userId;
			Email = email;
		}
	}

	public class AbApiResponseExecution
	{
		public Dictionary<ApiEventHandler, IAbApiEventHandler> Handlers { get; }

		public AbApiResponseExecution(Dictionary<ApiEventHandler, IAbApiEventHandler> handlers)
		{
			Handlers = handlers;
		}
	}
}

namespace AbApi.Helper
{
	public class AbApiCall
	{
		private readonly IAbLog _logger;
		private readonly bool _disableUpdateCheck;

		public AbApiRequestSettings Settings { get; set; }
		public AbApiResponseExecution ResponseExecution { get; set; }

		public AbApiCall(IAbLog logger, bool disableUpdateCheck)
		{
			_logger = logger;
			_disableUpdateCheck = disableUpdateCheck;
		}

		/// <summary>
		/// Sends the request and runs the answer's events in order. With the update check disabled
		/// the request says so and no DownloadUpdate event is run.
		/// </summary>
		public void Call()
		{
			string url = ConfigurationManager.AppSettings["AbApiUrl"];
			var pairs = new NameValueCollection(Settings.RequestSettings)
			{
				{ "userId", Settings.UserId }, { "email", Settings.Email }, { "updatecheck", _disableUpdateCheck ? "0" : "1" }
			};
			string answer = null;
			try
			{
				using (var client = new WebClient()) { answer = Encoding.UTF8.GetString(client.UploadValues(url, pairs)); }
			}
			catch (WebException ex) { _logger?.Error(ex); }
			if (string.IsNullOrWhiteSpace(answer))
			{
				Execute(ApiEventHandler.NoConnectivityDiscovered, url);
				return;
			}
			foreach (JToken apiEvent in JArray.Parse(answer))
			{
				string name = (string)apiEvent["event"];
				string data = apiEvent["data"]?.ToString();
				if (!Enum.TryParse(name, out ApiEventHandler handler)) { handler = ApiEventHandler.UnknownEvent; data = name + " " + data; }
				if (_disableUpdateCheck && (handler == ApiEventHandler.DownloadUpdate)) { continue; }
				Execute(handler, data);
			}
		}

		private void Execute(ApiEventHandler apiEvent, string data)
		{
			if (ResponseExecution.Handlers.TryGetValue(apiEvent, out IAbApiEventHandler handler)) { handler.Execute(data, Settings, _logger); }
		}
	}
}

/*
 * Tests of the product-info request pairs, their validation, and a call against a
 * local HttpListener whose answer runs the default handlers.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using System.Web;
using AbCommons.Collections;
using AbCommons.Helper;
using AbCommons.Models;
using AbLog;
using Xunit;

namespace MinoDor.Tests
{
	public class AbApiDefaultTests
	{
		private static AppInformation CreateAppInformation(string affiliate = null)
		{
			return new AppInformation { AppName = "MinoDorTest", AppId = "42", Version = "1.2.3", Year = "2026", Affiliate = affiliate, Features = new Features { TipScreen = true, Expires = true } };
		}

		private static readonly Dictionary<string, float> Languages = new Dictionary<string, float> { { "English", 2 }, { "German", 3 } };

		[Fact]
		public void DefaultRequestSettings_BuildsThePairsFromTheLatestInstallDate()
		{
			var dates = new SerializableDictionary<string, DateTime> { { "first", DateTime.Now.AddDays(-10) }, { "update", DateTime.Now.AddDays(-3).AddHours(-1) } };

			var settings = AbApiDefault.DefaultRequestSettings(CreateAppInformation(), dates, "user", "a@b.c", "English", Languages);

			var pairs = settings.RequestSettings;
			Assert.Equal("productInfo", pairs["method"]);
			Assert.Equal("MinoDorTest", pairs["appName"]);
			Assert.Equal("42", pairs["appId"]);
			Assert.Equal("1.2.3", pairs["appVersion"]);
			Assert.Equal("False", pairs["feat_adv"]);
			Assert.Equal("True", pairs["feat_tip"]);
			Assert.Equal("2026", pairs["year"]);
			Assert.Null(pairs["affiliate"]);
			Assert.Equal("English", pairs["lang"]);
			Assert.Equal("English,2;German,3", pairs["langs"]);
			Assert.Equal("3", pairs["installtimespan"]);
			Assert.Equal("user", settings.UserId);
			Assert.Equal("a@b.c", settings.Email);
			Assert.Equal("0", AbApiDefault.DefaultRequestSettings(CreateAppInformation(), null, "user", "a@b.c", "English", Languages).RequestSettings["installtimespan"]);
		}

		[Fact]
		public void DefaultRequestSettings_CdAffiliateSendsFixedInstallTimeSpan()
		{
			Assert.Equal("100", AbApiDefault.DefaultRequestSettings(CreateAppInformation("Cd"), "English", Languages, DateTime.Now)["installtimespan"]);
		}

		[Fact]
		public void DefaultRequestSettings_MissingAppNameLanguageOrLanguagesThrows()
		{
			var noName = CreateAppInformation();
			noName.AppName = " ";
			Assert.Equal("appInformation", Assert.Throws<ArgumentNullException>(() => AbApiDefault.DefaultRequestSettings(noName, "English", Languages)).ParamName);
			Assert.Equal("selectedLanguage", Assert.Throws<ArgumentNullException>(() => AbApiDefault.DefaultRequestSettings(CreateAppInformation(), "", Languages)).ParamName);
			Assert.Equal("supportedLanguages", Assert.Throws<ArgumentNullException>(() => AbApiDefault.DefaultRequestSettings(CreateAppInformation(), "English", new Dictionary<string, float>())).ParamName);
		}

		[Fact]
		public async Task Call_RunsTheHandlerOfEachEventInTheAnswer()
		{
			string infoFile = Path.Combine(ApplicationHelper.GetApplicationDataPath("MinoDorTest"), "info.txt");
			File.Delete(infoFile);
			string request = null;
			using (var listener = new HttpListener())
			{
				listener.Prefixes.Add("http://localhost:18733/abapi/");
				listener.Start();
				Task server = Task.Run(() =>
				{
					HttpListenerContext context = listener.GetContext();
					using (var reader = new StreamReader(context.Request.InputStream)) { request = reader.ReadToEnd(); }
					byte[] answer = Encoding.UTF8.GetBytes("[{\"event\":\"InfoFileUpdate\",\"data\":\"new info\"},{\"event\":\"Surprise\",\"data\":\"x\"}]");
					context.Response.OutputStream.Write(answer, 0, answer.Length);
					context.Response.Close();
				});

				AbApiDefault.GetDefaultAbApiCall(CreateAppInformation(), null, "user", "a@b.c", "English", Languages, Log.Instance).Call();
				await server;
			}

			var sent = HttpUtility.ParseQueryString(request);
			Assert.Equal("MinoDorTest", sent["appName"]);
			Assert.Equal("user", sent["userId"]);
			Assert.Equal("new info", File.ReadAllText(infoFile));
			Assert.Contains(Log.Instance.FetchBufferedLogItems(), item => item.Message == "Unknown API event: Surprise x");
		}

		[Fact]
		public void Call_WithoutAnswerRunsNoConnectivityDiscovered()
		{
			AbApiDefault.GetDefaultAbApiCall(CreateAppInformation(), null, "user", "a@b.c", "English", Languages, Log.Instance).Call();

			Assert.Contains(Log.Instance.FetchBufferedLogItems(), item => item.Message == "No connectivity to http://localhost:18733/abapi/");
		}
	}
}

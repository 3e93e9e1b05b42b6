/*
 * Stand-in for the maker's AbRegistration library, a sign-in service that can't be had here: the
 * start goes on with a user kept in the program's data folder, and the trial is counted from the
 * first-start date stored there on first use. No key, setting or date passes the trial.
 */
using System;
using System.Globalization;
using System.IO;
using System.Threading.Tasks;
using AbCommons.Helper;
using AbCommons.Models;
using AbRegistration.Model;
using AbRegistration.Model.Api;
using Newtonsoft.Json;

namespace AbRegistration.Model
{
	public class User
	{
		public string AbUserId { get; set; }
		public string Email { get; set; }
	}
}

namespace AbRegistration.Model.Api
{
	public static class RegistrationApi
	{
		private static User _user;

		public static User GetUser()
		{
			return _user;
		}

		/// <summary>
		/// Loads the stored user, or stores a new one with a fresh id.
		/// </summary>
		public static User LoadUser(AppInformation appInformation)
		{
			string path = Path.Combine(ApplicationHelper.GetApplicationDataPath(appInformation.AppName), "user.json");
			if (!File.Exists(path)) { File.WriteAllText(path, JsonConvert.SerializeObject(new User { AbUserId = Guid.NewGuid().ToString() })); }
			_user = JsonConvert.DeserializeObject<User>(File.ReadAllText(path));
			return _user;
		}

		/// <summary>
		/// The days left of a trial of maxDays days from the first start. No server is reached, so
		/// askServer changes nothing.
		/// </summary>
		public static int GetDaysUntilProgramExpires(AppInformation appInformation, int maxDays, bool askServer)
		{
			string path = Path.Combine(ApplicationHelper.GetApplicationDataPath(appInformation.AppName), "firststart.txt");
			if (!File.Exists(path)) { File.WriteAllText(path, DateTime.Today.ToString("o", CultureInfo.InvariantCulture)); }
			DateTime firstStart = DateTime.Parse(File.ReadAllText(path), CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
			return maxDays - (int)(DateTime.Today - firstStart.Date).TotalDays;
		}
	}
}

namespace AbRegistration.ViewModel
{
	public static class RegistrationHelper
	{
		public static Task<bool> RegisterProgram(AppInformation appInformation, CultureInfo culture)
		{
			return Task.Run(() => RegistrationApi.LoadUser(appInformation) != null);
		}
	}
}

/*
 * Runs the shared startup sequence for a WPF desktop program; a subclass supplies the app
 * information, main window, splash image and tip text. The constructor hooks Startup, which
 * proceeds strictly in order: single-instance check, app information, logger, bug reporter,
 * settings, language, command-line modes, splash, registration, main window, and finally a
 * product-info request on a thread-pool thread. Results are kept in static properties that later
 * handlers read, so AppInformation and BaseSettings are null until Startup reaches them.
 * Main-window events then restore and store the window bounds and show the trial and tip dialogs.
 */
using System.Threading.Tasks;

namespace MinoDor
{
	using AbApi.Helper;
	using AbApi.Interfaces;
	using AbApi.Model.DefaultActions;
	using AbApi.Models;
	
	using AbGui.View.TipScreen;
	using AbGui.View.TrialScreen;
	using AbCommons.Helper;
	using AbCommons.Models;
	using MinoDor.Model.AbApi;
	using MinoDor.ViewModel.Commands;
	using AbLanguage;
	using AbLanguage.Model;
	using AbLog;
	using AbLog.Enumerations;
	using AbLog.Model;
	using AbLog.Models;
	using AbRegistration.Model.Api;
	using AbRegistration.ViewModel;

	using System;
	using System.Collections.Generic;
	using System.Collections.Specialized;
	using System.ComponentModel;
	using System.IO;
	using System.Linq;
	using System.Reflection;
	using System.Threading;
	using System.Windows;

	public abstract class AbstractApplication : Application
	{
		#region Member

		/// <summary>
		/// Set only when the splash is enabled and shown; otherwise it stays null, which
		/// HideSplashScreen tolerates.
		/// </summary>
		private SplashScreen _splashScreen;

		#endregion

		#region Properties

		/// <summary>
		/// The mode flags are set in EvaluateCommandLineParameters and are false until then.
		/// </summary>
		public static bool InstallMode { get; protected set; }
		public static bool UninstallMode { get; protected set; }
		public static bool SilentMode { get; protected set; }
		public static bool MinimizedMode { get; protected set; }

		public static AppInformation AppInformation { get; protected set; }
		public static BaseSettings BaseSettings { get; protected set; }

		/// <summary>
		/// An argument must match exactly, including letter case and the leading dash.
		/// </summary>
		public static readonly string InstallParameter   = "-install";
		public static readonly string SilentParameter    = "-silent";
		public static readonly string MinimizedParameter = "-minimized";
		public static readonly string UninstallParameter = "-uninstall";

		#endregion

		#region Abstract Methods

		/// <summary>
		/// Create a new instance of the applications info.
		/// </summary>
		/// <returns>Returns the created application info.</returns>
		protected abstract AppInformation CreateAppInformation();

		/// <summary>
		/// Create a new instance of the applications main window.
		/// </summary>
		/// <returns>Returns the created Window.</returns>
		protected abstract Window CreateMainWindow();

		/// <summary>
		/// True, when the splash screen should be shown.
		/// </summary>
		protected abstract bool IsSplashScreenEnabled { get; }

		/// <summary>
		/// Returns the path of the application's own splash screen png resource.
		/// </summary>
		/// <returns>The path to the splash screen resource or a empty string.</returns>
		protected abstract string GetSplashScreenResourcePath();

		/// <summary>
		/// Allows to do stuff after the processing is completed and the main window is shown.
		/// </summary>
		protected abstract void AppInitialization();

		/// <summary>
		/// Return a TipScreenParameter object containing the text and urls for the tip screen.
		/// </summary>
		/// <returns>TipScreenParameter</returns>
		protected abstract TipScreenParameter GetTipScreenParameter();

		#endregion

		protected AbstractApplication()
		{
			Startup += AbstractApplication_Startup;
			Exit += OnExit;
		}

		#region Startup

		protected virtual async void AbstractApplication_Startup(object sender, StartupEventArgs e)
		{
			// single instance
			if (!InitializeSingleInstance())
			{
				this.Shutdown();
				return;
			}

			// application information
			AppInformation = this.CreateAppInformation();

			// logger
			try { this.InitializeLogger(AppInformation); }
			catch (Exception ex) { Environment.FailFast("Error initializing logger", ex); }
			// Unlike a logger failure, which ends the process at once through FailFast, a
			// bug-reporter setup failure is only logged and startup continues.
			try { this.InitializeBugReporter(); }
			catch (Exception ex) { Log.Instance.Error(ex); }

			// settings
			BaseSettings = InitializeSettings(AppInformation);

			// The language is loaded before registration, which uses the selected language's
			// culture. Execution resumes on the UI thread through WPF's synchronization context.
			await InitializeLanguage(BaseSettings.Language);

			// command line parameters
			if (!EvaluateCommandLineParameters()) { return; }

			// A silent or minimized start shows no splash.
			if ((!SilentMode) && (!MinimizedMode)) { ShowSplashScreen(); }
			// Until ShowMainWindow switches to OnMainWindowClose, closing a window cannot end the
			// process; only explicit Shutdown calls do.
			Current.ShutdownMode = ShutdownMode.OnExplicitShutdown;
			// In silent mode startup stops here. With explicit shutdown mode the process stays
			// alive without a window until Shutdown is called.
			if (SilentMode) { return; }

			// A failed registration ends the process with exit code 1 and no main window is
			// created.
			bool isRegistrationSuccessful = await CheckRegistration(AppInformation);
			if (isRegistrationSuccessful)
			{
				// The splash is hidden only after the main window has been created and shown.
				ShowMainWindow();
				HideSplashScreen();

				// api call
				ThreadPool.QueueUserWorkItem(_ =>
				{
					// Runs off the UI thread so the request does not block the window. Enabled
					// automatic updates become disableUpdateCheck false.
					PerformApiCall(BaseSettings.IsAutomaticUpdateEnabled);
				});
			}
			else { Shutdown(1); }
		}

		#endregion

		#region EventHandler

		protected virtual void MainWindow_Loaded(object sender, RoutedEventArgs e)
		{
			// A sender that is not a Window becomes null, and the restore then does nothing.
			RestoreWindowSizeAndPosition(sender as Window);
		}

		protected virtual void StoreWindowSizeAndPosition(Window window)
		{
			// A minimized or hidden window is skipped, so the last visible bounds stay saved.
			if ((window == null) || (BaseSettings == null) || (AppInformation == null)) { return; }
			// do not store minimized application
			if ((window.WindowState == WindowState.Minimized) || (window.Visibility != Visibility.Visible)) { return; }
			// The maximized flag and the bounds are saved together and written straight to the
			// JSON settings file.
			BaseSettings.IsMainWindowMaximized = (window.WindowState == WindowState.Maximized);
			BaseSettings.MainWindowLeft = window.Left;
			BaseSettings.MainWindowTop = window.Top;
			BaseSettings.MainWindowHeight = window.Height;
			BaseSettings.MainWindowWidth = window.Width;
			BaseSettings.Save(ApplicationHelper.GetApplicationJsonSettingsPath(AppInformation));
		}

		/// <summary>
		/// Restore the main window size and position.
		/// </summary>
		protected virtual void RestoreWindowSizeAndPosition(Window window)
		{
			if ((window == null) || (BaseSettings == null)) { return; }
			// All four values must be present; on a first run with no saved bounds the window
			// keeps its own size and position.
			if ((BaseSettings.MainWindowLeft == null) || (BaseSettings.MainWindowTop == null) ||
				(BaseSettings.MainWindowWidth == null) || (BaseSettings.MainWindowHeight == null))
			{
				return; // nothing to do from lack of data  
			}
			
			double mainWindowLeft   = BaseSettings.MainWindowLeft.Value;
			double mainWindowTop    = BaseSettings.MainWindowTop.Value;
			double mainWindowWidth  = BaseSettings.MainWindowWidth.Value;
			double mainWindowHeight = BaseSettings.MainWindowHeight.Value;

			// The center of the saved rectangle picks the monitor: Left 100, Top 50, Width 800 and
			// Height 600 give the point (500, 350).
			double searchPointX = mainWindowLeft + mainWindowWidth  / 2;
			double searchPointY = mainWindowTop  + mainWindowHeight / 2;

			var allMonitors = MonitorHelper.GetAllMonitors();
			// get monitor to restore at by the center of the stored window coordinates
			AbCommons.Models.Monitor monitor = MonitorHelper.GetMonitorFromPoint(allMonitors, searchPointX, searchPointY);
			// If no monitor contains that point, the window gets the rectangle
			// GetCenteredAppRectInMonitor computes on the primary monitor. If there is no primary
			// monitor or no rectangle comes back, nothing changes.
			if (monitor == null)
			{
				// no monitor for point, so restore on primary monitor
				AbCommons.Models.Monitor primaryMonitor = allMonitors.Find(p => p.IsPrimary);
				if (primaryMonitor != null)
				{
					var result = MonitorHelper.GetCenteredAppRectInMonitor(primaryMonitor, mainWindowWidth, mainWindowHeight);
					if (result != null)
					{
						window.Left   = result.Value.Left;
						window.Top    = result.Value.Top;
						window.Width  = result.Value.Width;
						window.Height = result.Value.Height;
					}
				}
			}
			else if (MonitorHelper.IsRectangleCompletelyInMonitor(monitor, new Rect(mainWindowLeft, mainWindowTop, mainWindowWidth, mainWindowHeight)))
			{
				// whole app can be restored at stored coordinates
				window.Left = mainWindowLeft;
				window.Top = mainWindowTop;
				window.Width = mainWindowWidth;
				window.Height = mainWindowHeight;
			}
			else
			{
				// app is out of monitor bounds, so restore it centered in tested monitor
				var result = MonitorHelper.GetCenteredAppRectInMonitor(monitor, mainWindowWidth, mainWindowHeight);
				if (result != null)
				{
					window.Left = result.Value.Left;
					window.Top = result.Value.Top;
					window.Width = result.Value.Width;
					window.Height = result.Value.Height;
				}
			}
			// Maximizing comes after the bounds are set, so those bounds are what the window
			// returns to when restored.
			if (BaseSettings.IsMainWindowMaximized) { window.WindowState = WindowState.Maximized; }
		}

		protected virtual void MainWindow_Rendered(object sender, EventArgs e)
		{
			// Only expiring editions check the trial, and ShowTrialOverScreen itself decides
			// whether any days remain.
			if (AppInformation.Features.Expires)
			{
				ShowTrialOverScreen();
			}
		}

		protected virtual void OnExit(object sender, ExitEventArgs e)
		{
			Log.Instance.Shutdown();
		}

		protected virtual void MainWindow_Closing(object sender, CancelEventArgs e)
		{
			// Bounds are stored first, before the tip and trial dialogs open over the closing
			// window.
			StoreWindowSizeAndPosition(sender as Window);

			if (AppInformation.Features.TipScreen)
			{
				ShowTipScreen();
			}
			// The trial-running dialog appears only while days remain; at zero or fewer, the
			// trial-over screen at render time covers that case.
			if (AppInformation.Features.Expires && RegistrationApi.GetDaysUntilProgramExpires(AppInformation, 30, false) > 0)
			{
				ShowTrialRunningScreen();
			}
		}

		protected virtual TrialScreenParameter GetTrialScreenParameter()
		{
			// MaxDays is fixed at 30, the same value passed to GetDaysUntilProgramExpires.
			return new TrialScreenParameter { MaxDays = 30, DaysLeft = RegistrationApi.GetDaysUntilProgramExpires(AppInformation, 30, false) };
		}

		/// <summary>
		/// Hooks for subclasses, called from EvaluateCommandLineParameters; the base versions do
		/// nothing.
		/// </summary>
		protected virtual void OnInstallMode() { }
		protected virtual void OnUninstallMode() { }
		protected virtual void OnSilentMode() { }
		protected virtual void OnMinimizedMode() { }

		#endregion

		#region Initialisation

		protected virtual bool InitializeSingleInstance()
		{
			// Registers under the process name and hands ShowApplicationCommand to the
			// registration. A false result makes Startup shut down.
			return ApplicationHelper.RegisterSingleInstance(System.Diagnostics.Process.GetCurrentProcess().ProcessName, new ShowApplicationCommand(), true);
		}

		protected virtual bool EvaluateCommandLineParameters()
		{
			// Each flag is true if any argument equals its parameter. The first element of
			// GetCommandLineArgs is the program path, which never matches.
			InstallMode   = (from arg in Environment.GetCommandLineArgs() where arg == InstallParameter   select arg).Any();
			UninstallMode = (from arg in Environment.GetCommandLineArgs() where arg == UninstallParameter select arg).Any();
			SilentMode    = (from arg in Environment.GetCommandLineArgs() where arg == SilentParameter    select arg).Any();
			MinimizedMode = (from arg in Environment.GetCommandLineArgs() where arg == MinimizedParameter select arg).Any();
			// Install and uninstall run their hook, request shutdown and return false so that
			// Startup stops; install is checked first. Silent and minimized can be combined.
			if (InstallMode) { OnInstallMode(); Application.Current.Shutdown(); return false; }
			if (UninstallMode) { OnUninstallMode(); Application.Current.Shutdown(); return false; }
			if (SilentMode) { OnSilentMode(); }
			if (MinimizedMode) { OnMinimizedMode(); }
			return true;
		}

		protected virtual void ShowSplashScreen()
		{
			if (this.IsSplashScreenEnabled)
			{
				var splashScreenPath = GetSplashScreenResourcePath();
				// An empty path falls back to the built-in image in the assembly that contains
				// this class. Any other path is resolved in the entry assembly.
				if (string.IsNullOrEmpty(splashScreenPath))
				{
					this._splashScreen = new SplashScreen(Assembly.GetExecutingAssembly(), "/Resources/Images/SplashScreen.png");
				}
				else
				{
					this._splashScreen = new SplashScreen(Assembly.GetEntryAssembly(), splashScreenPath);
				}
				// false means the splash does not close by itself, so HideSplashScreen must close
				// it.
				this._splashScreen.Show(false);
			}
		}

		protected virtual void HideSplashScreen()
		{
			// Fades out over 20 ms, and does nothing if no splash was created.
			this._splashScreen?.Close(TimeSpan.FromMilliseconds(20));
		}

		protected virtual void ShowTipScreen()
		{
			var parameter = GetTipScreenParameter();
			var tipScreen = new TipScreenWindow(AppInformation, parameter);
			// The dialog is owned by the main window and modal, so the closing handler waits until
			// it is dismissed.
			tipScreen.Owner = this.MainWindow;
			tipScreen.ShowDialog();
		}

		protected virtual void ShowTrialRunningScreen()
		{
			var parameter   = GetTrialScreenParameter();
			var trialScreen = new TrialRunningScreenWindow(AppInformation, parameter);
			trialScreen.Owner = this.MainWindow;
			trialScreen.ShowDialog();
		}

		protected virtual void ShowTrialOverScreen()
		{
			var parameter = GetTrialScreenParameter();
			// A null parameter makes the lifted comparison false, so the screen is skipped. With
			// DaysLeft of 0 or less, the dialog is shown and the app shuts down with exit code 1
			// once it closes.
			if (parameter?.DaysLeft <= 0)
			{
				var trialOverScreen = new TrialOverScreenWindow(AppInformation, parameter);
				trialOverScreen.Owner = this.MainWindow;
				trialOverScreen.ShowDialog();
				Application.Current.Shutdown(1);
			}
		}

		protected virtual void ShowMainWindow()
		{
			var mainWindow = CreateMainWindow();
			Application.Current.MainWindow = mainWindow;
			// Handlers are attached before Show so that Loaded and ContentRendered are not missed.
			mainWindow.Closing += MainWindow_Closing;
			mainWindow.Loaded += MainWindow_Loaded;
			mainWindow.ContentRendered += MainWindow_Rendered;

			// Set before Show so that a minimized start never appears in the normal state first.
			if(MinimizedMode) { Application.Current.MainWindow.WindowState = WindowState.Minimized; }

			// From here on, closing the main window ends the process.
			Application.Current.ShutdownMode = ShutdownMode.OnMainWindowClose;

			// Runs after the handlers are attached but before the window is shown.
			AppInitialization();
			mainWindow.Show();
		}

		protected virtual void InitializeLogger(AppInformation appInformation)
		{
			Log.Instance.Startup(appInformation, AbLogLevel.Silent, null, 50);
		}

		protected virtual void InitializeBugReporter()
		{
			// In debug mode no handlers are registered, so exceptions are not routed to the bug
			// reporter.
			if (!AppInformation.DebugMode)
			{
				AbBugReporterDefault.SetupExceptionHandling(System.Windows.Application.Current,
				AbBugReporterDefault.GetDefaultExceptionHandler(HandleException));
			}
		}

		protected virtual BaseSettings InitializeSettings(AppInformation appInformation)
		{
			string path = ApplicationHelper.GetApplicationJsonSettingsPath(appInformation);
			BaseSettings result = null;
			// A missing settings file yields default settings; the file is first written when
			// StoreWindowSizeAndPosition saves the bounds.
			if (File.Exists(path))
			{
				result = BaseSettings.Load(path);
			}
			else
			{
				result = new BaseSettings();
			}
			return result;
		}

		protected virtual async Task<LanguageMeta> InitializeLanguage(string language = null)
		{
			return await LanguageHelper.Instance.Init(language);
		}

		protected virtual async Task<bool> CheckRegistration(AppInformation appInformation)
		{
			// If no language is selected, a null culture is passed instead of throwing.
			return await AbRegistration.ViewModel.RegistrationHelper.RegisterProgram(appInformation, LanguageHelper.Instance.SelectedLanguage?.CultureInfo);
		}

		public AppInformation GetAppInformation()
		{
			// Builds a new instance on each call rather than returning the static AppInformation.
			return CreateAppInformation();
		}

		protected virtual void PerformApiCall(bool isAutomaticUpdateEnabled)
		{
			var api = new AbApiCall(Log.Instance, !isAutomaticUpdateEnabled);
			// Supported languages are keyed by name, with their version as the value; two
			// languages with the same name would make ToDictionary throw.
			NameValueCollection requestSettings = AbApiDefault.DefaultRequestSettings(AppInformation, LanguageHelper.Instance.SelectedLanguage.LanguageName, LanguageHelper.Instance.Languages.ToDictionary((LanguageMeta languageMeta) => languageMeta.LanguageName, (LanguageMeta languageMeta) => languageMeta.Version));
			api.Settings         = new AbApiRequestSettings(requestSettings, RegistrationApi.GetUser().AbUserId, RegistrationApi.GetUser().Email);
			// GetAbApiEventHandlers is the override point for the handler set.
			api.ResponseExecution = new AbApiResponseExecution(GetAbApiEventHandlers());
			api.Call();
		}

		protected virtual Dictionary<ApiEventHandler,IAbApiEventHandler> GetAbApiEventHandlers()
		{
			return AbApiDefault.GetDefaultAbApiEventHandlers();
		}

		protected virtual void HandleException(Exception ex)
		{
			// The report carries the buffered log items, user email and id, and the language. The
			// null-conditionals turn a missing logger, user or language into null fields instead
			// of another exception.
			Log.Instance?.Error(ex);
			AbBugReporter.BugReporter.ShowBugReporterPopup(AbBugReporter.BugReporter.CreateBugReport(AppInformation, ex, Log.Instance?.FetchBufferedLogItems(), RegistrationApi.GetUser()?.Email, "installationId", RegistrationApi.GetUser()?.AbUserId, LanguageHelper.Instance?.SelectedLanguage?.LanguageName), Log.Instance);
		}

		#endregion
	}
}

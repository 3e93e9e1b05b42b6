using System.Reflection;
using System.Windows;
using AbCommons.Models;
using AbGui.View.TipScreen;
using MinoDor.View;

namespace MinoDor
{
	/// <summary>
	/// Interaction logic for App.xaml
	/// </summary>
	public partial class App : AbstractApplication
	{
		protected override AppInformation CreateAppInformation()
		{
			return new AppInformation
			{
				AppName  = "MinoDor",
				AppId    = "MinoDor",
				Version  = Assembly.GetExecutingAssembly().GetName().Version.ToString(),
				Year     = "2026",
				Features = new Features { LiteRegistration = true, TipScreen = true, Expires = true }
			};
		}

		protected override Window CreateMainWindow()
		{
			return new MainWindow();
		}

		protected override bool IsSplashScreenEnabled => true;

		protected override string GetSplashScreenResourcePath()
		{
			// Empty, so AbstractApplication shows the built-in /Resources/Images/SplashScreen.png.
			return "";
		}

		protected override void AppInitialization()
		{
			MainWindow.Title = AppInformation.AppName + " " + AppInformation.Version;
		}

		protected override TipScreenParameter GetTipScreenParameter()
		{
			return new TipScreenParameter { Text = "Thank you for using " + AppInformation.AppName + "." };
		}
	}
}

/*
 * Stand-in for the maker's AbGui library, which no registry serves: plain WPF windows that show
 * what their parameter holds.
 */
using System.Windows;
using System.Windows.Controls;
using AbCommons.Models;

namespace AbGui.View
{
	/// <summary>
	/// A small window titled with the program's name that shows one text.
	/// </summary>
	public class TextWindow : Window
	{
		public TextWindow(AppInformation appInformation, string text)
		{
			Title = appInformation.AppName;
			SizeToContent = SizeToContent.WidthAndHeight;
			WindowStartupLocation = WindowStartupLocation.CenterOwner;
			Content = new TextBlock { Text = text, Margin = new Thickness(20), TextWrapping = TextWrapping.Wrap, MaxWidth = 400 };
		}
	}
}

namespace AbGui.View.TipScreen
{
	public class TipScreenParameter
	{
		public string Text { get; set; }
	}

	public class TipScreenWindow : TextWindow
	{
		public TipScreenWindow(AppInformation appInformation, TipScreenParameter parameter)
			: base(appInformation, parameter.Text)
		{
		}
	}
}

namespace AbGui.View.TrialScreen
{
	public class TrialScreenParameter
	{
		public int MaxDays { get; set; }
		public int DaysLeft { get; set; }
	}

	public class TrialRunningScreenWindow : TextWindow
	{
		public TrialRunningScreenWindow(AppInformation appInformation, TrialScreenParameter parameter)
			: base(appInformation, "Trial version: " + parameter.DaysLeft + " of " + parameter.MaxDays + " days left.")
		{
		}
	}

	public class TrialOverScreenWindow : TextWindow
	{
		public TrialOverScreenWindow(AppInformation appInformation, TrialScreenParameter parameter)
			: base(appInformation, "The " + parameter.MaxDays + "-day trial is over.")
		{
		}
	}
}

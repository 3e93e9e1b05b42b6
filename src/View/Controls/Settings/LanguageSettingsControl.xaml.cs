/*
 * Code-behind for a settings control whose markup holds one named TextBlock; the constructor only
 * loads that markup.
 */
namespace MinoDor.View.Controls.Settings
{
	using System.Windows;
	using System.Windows.Controls;

	/// <summary>
	/// Interaction logic for LanguageSettingsControl.xaml
	/// </summary>
	public partial class LanguageSettingsControl : UserControl
	{
		public LanguageSettingsControl()
		{
			InitializeComponent();
		}
	}
}

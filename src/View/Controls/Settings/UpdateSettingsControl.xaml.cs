/*
 * Code-behind for a settings control whose markup holds one named TextBlock; the constructor only
 * loads that markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace MinoDor.View.Controls.Settings
{
	/// <summary>
	/// Interaction logic for UpdateSettingsControl.xaml
	/// </summary>
	public partial class UpdateSettingsControl : UserControl
	{
		public UpdateSettingsControl()
		{
			InitializeComponent();
		}
	}
}

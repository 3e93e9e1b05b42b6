/*
 * Code-behind for a settings control whose markup holds one named TextBlock; the constructor only
 * loads that markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace MinoDor.View.Controls.Settings
{
	/// <summary>
	/// Interaction logic for SupportSettingsControl.xaml
	/// </summary>
	public partial class SupportSettingsControl : UserControl
	{
		public SupportSettingsControl()
		{
			InitializeComponent();
		}
	}
}

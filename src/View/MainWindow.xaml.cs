/*
 * Code-behind for the main window, whose markup holds the three settings controls; the constructor
 * only loads that markup.
 */
namespace MinoDor.View
{
	using System.Windows;

	/// <summary>
	/// Interaction logic for MainWindow.xaml
	/// </summary>
	public partial class MainWindow : Window
	{
		public MainWindow()
		{
			InitializeComponent();
		}
	}
}

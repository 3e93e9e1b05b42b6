/*
 * Brings the existing main window to the front: it restores the window from minimized, shows it if
 * hidden, then activates and focuses it. AbstractApplication hands this command to the
 * single-instance registration. It can always execute and does nothing while there is no main
 * window.
 */
namespace MinoDor.ViewModel.Commands
{
	using System;
	using System.Windows.Input;

	public class ShowApplicationCommand : ICommand
	{
		public event EventHandler CanExecuteChanged;

		public bool CanExecute(object parameter)
		{
			return true;
		}

		public void Execute(object parameter)
		{
			if (System.Windows.Application.Current.MainWindow != null)
			{
				if (System.Windows.Application.Current.MainWindow.WindowState == System.Windows.WindowState.Minimized)
				{
					System.Windows.Application.Current.MainWindow.WindowState = System.Windows.WindowState.Normal;
				}

				if (System.Windows.Application.Current.MainWindow.Visibility == System.Windows.Visibility.Hidden)
				{
					System.Windows.Application.Current.MainWindow.Show();
				}
				// Setting Topmost on and then off raises the window above others without leaving
				// it pinned on top.
				System.Windows.Application.Current.MainWindow.Topmost = true;
				System.Windows.Application.Current.MainWindow.Topmost = false;
				System.Windows.Application.Current.MainWindow.Activate();
				System.Windows.Application.Current.MainWindow.Focus();
			}
		}
	}
}

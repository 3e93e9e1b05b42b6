/*
 * Handles MaintenanceModeDetected: the server's maintenance notice is shown to the user.
 */
using System.Windows;
using AbApi.Interfaces;
using AbApi.Models;
using AbLog.Interfaces;

namespace MinoDor.Model.AbApi
{
	/// <summary>
	/// Shows the maintenance message.
	/// </summary>
	public class DefaultMaintenanceModeDetectedHandler : IAbApiEventHandler
	{
		public void Execute(string data, AbApiRequestSettings settings, IAbLog logger)
		{
			logger?.Info("Maintenance mode: " + data);
			MessageBox.Show(data, settings.RequestSettings["appName"], MessageBoxButton.OK, MessageBoxImage.Warning);
		}
	}
}

/*
 * Handles PromotionsDetected: the server's promotion is shown to the user.
 */
using System.Windows;
using AbApi.Interfaces;
using AbApi.Models;
using AbLog.Interfaces;

namespace MinoDor.Model.AbApi
{
	/// <summary>
	/// Shows the promotion message.
	/// </summary>
	public class DefaultPromotionsHandler : IAbApiEventHandler
	{
		public void Execute(string data, AbApiRequestSettings settings, IAbLog logger)
		{
			logger?.Info("Promotion: " + data);
			MessageBox.Show(data, settings.RequestSettings["appName"], MessageBoxButton.OK, MessageBoxImage.Information);
		}
	}
}

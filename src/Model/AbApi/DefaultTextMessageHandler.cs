/*
 * Handles TextMessageUpdate: the server's text message is shown to the user.
 */
using System.Windows;
using AbApi.Interfaces;
using AbApi.Models;
using AbLog.Interfaces;

namespace MinoDor.Model.AbApi
{
	/// <summary>
	/// Shows the text message.
	/// </summary>
	public class DefaultTextMessageHandler : IAbApiEventHandler
	{
		public void Execute(string data, AbApiRequestSettings settings, IAbLog logger)
		{
			logger?.Info("Text message: " + data);
			MessageBox.Show(data, settings.RequestSettings["appName"], MessageBoxButton.OK, MessageBoxImage.Information);
		}
	}
}

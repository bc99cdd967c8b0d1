/*
 * Offline error page whose button rechecks network access and, only if the internet is reachable,
 * broadcasts AppShell.ONLINE through MessagingCenter.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;

namespace MilaLix.DinnerSpinner.Views
{
	public partial class ErrorOfflinePage : ContentPage
	{
		public ErrorOfflinePage()
		{
			InitializeComponent();
		}

		void CheckConnection(object sender, EventArgs e)
		{
			Button.IsEnabled = false;
			if (Connectivity.NetworkAccess == NetworkAccess.Internet)
			{
				// The sender type is inferred as Shell, so subscribers must subscribe with Shell
				// as the sender to receive this message.
				MessagingCenter.Send(Shell.Current, AppShell.ONLINE);
			}
			Button.IsEnabled = true;
		}
	}
}

/*
 * Switches the shell to the offline route when an Offline message from a Shell arrives,
 * remembering the item that was showing, and puts that item back when an Online message follows.
 */
using System;
using System.Threading.Tasks;
using MilaLix.DinnerSpinner.Services;
using MilaLix.DinnerSpinner.ViewModels;
using MilaLix.DinnerSpinner.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MilaLix.DinnerSpinner
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AppShell : Xamarin.Forms.Shell
    {
        public const string OFFLINE = "Offline";
        public const string ONLINE = "Online";

        ShellItem _currentScreen;
        
        public AppShell()
        {
            InitializeComponent();
            MessagingCenter.Subscribe<Shell>(this, AppShell.OFFLINE, async (shell) =>
            {
                await ShowOfflineScreen(shell);
            });
            MessagingCenter.Subscribe<Shell>(this, AppShell.ONLINE, async (shell) =>
            {
                await ShowCurrentScreen(shell);
            });
            GoToAsync("//landing");
        }
        
        protected async Task ShowOfflineScreen(object sender)
        {
            // Only the first Offline message stores the item, so a repeat while offline does not
            // replace it with the offline page.
            _currentScreen ??= CurrentItem;
            await GoToAsync("//offline");
        }

        protected Task ShowCurrentScreen(object sender)
        {
            if (_currentScreen != null) CurrentItem = _currentScreen;
            // Clearing lets the next Offline capture afresh; an Online without a prior Offline
            // changes nothing.
            _currentScreen = null;
            return Task.CompletedTask;
        }

    }
}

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
            await GoToAsync("//offline");
        }

        protected async Task ShowCurrentScreen(object sender)
        {
            await GoToAsync("//landing");
        }

    }
}

/*
 * Landing screen model whose spin command only sends a "Spin" message with itself as sender.
 */
using Xamarin.Forms;

namespace MilaLix.DinnerSpinner.ViewModels
{
    public class LandingViewModel : LocationViewModel
    {
        public LandingViewModel()
        {
            SpinCommand = new Command(() => MessagingCenter.Send(this, "Spin"));
        }
    }
}

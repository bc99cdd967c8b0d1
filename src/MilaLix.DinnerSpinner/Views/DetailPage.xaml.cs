/*
 * Loads the page's XAML, then passes the given restaurant to the DetailViewModel used as its
 * binding context.
 */
using MilaLix.DinnerSpinner.ViewModels;
using Xamarin.Forms.Xaml;

namespace MilaLix.DinnerSpinner.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DetailPage
    {
        DetailViewModel _bindingContext => BindingContext as DetailViewModel;
        public DetailPage(RestaurantViewModel restaurant)
        {
            InitializeComponent();

            // Comes after InitializeComponent, which loads the XAML; the cast above yields null
            // unless BindingContext is a DetailViewModel.
            _bindingContext.Restaurant = restaurant;
        }
    }
}

using Xamarin.Forms;

namespace MilaLix.DinnerSpinner.Effects
{
    // Carried out by the iOS and Android heads under this resolution name.
    public class RemoveBorderSearchBarEffect : RoutingEffect
    {
        public RemoveBorderSearchBarEffect() : base("MilaLix.RemoveBorderSearchBarEffect") { }
    }
}

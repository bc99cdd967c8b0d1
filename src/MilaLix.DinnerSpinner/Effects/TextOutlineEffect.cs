using Xamarin.Forms;

namespace MilaLix.DinnerSpinner.Effects
{
    // Carried out by the iOS and Android heads under this resolution name.
    public class TextOutlineEffect : RoutingEffect
    {
        public TextOutlineEffect() : base("MilaLix.TextOutlineEffect") { }
    }
}

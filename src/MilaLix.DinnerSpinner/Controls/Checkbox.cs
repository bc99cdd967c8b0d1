/*
 * A view type with no properties or behavior of its own.
 */
using Xamarin.Forms;

namespace MilaLix.DinnerSpinner.Controls
{
    public class Checkbox : View
    {
    }
}

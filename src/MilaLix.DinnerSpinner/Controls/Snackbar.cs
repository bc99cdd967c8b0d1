/*
 * Shows the bound Message in an inner label and hides itself four seconds after each opening.
 * Changing IsOpen drives visibility through OnIsOpenChanged. Each opening takes a new number from
 * a per-view counter, and a delayed close acts only if no later opening has come since.
 */
using System.Threading.Tasks;
using Xamarin.Forms;

namespace MilaLix.DinnerSpinner.Controls
{
    // Shows Message while IsOpen, and closes itself after a few seconds.
    public class Snackbar : ContentView
    {
        /// <summary>
        /// Two-way by default, so the self-close at the end of the wait is written back to whatever
        /// IsOpen is bound to.
        /// </summary>
        public static readonly BindableProperty IsOpenProperty = BindableProperty.Create(nameof(IsOpen), typeof(bool), typeof(Snackbar), false,
            BindingMode.TwoWay, propertyChanged: OnIsOpenChanged);
        public static readonly BindableProperty MessageProperty = BindableProperty.Create(nameof(Message), typeof(string), typeof(Snackbar),
            defaultBindingMode: BindingMode.TwoWay);

        const int OpenMilliseconds = 4000;
        readonly Label _label = new Label();
        int _openings;

        public Snackbar()
        {
            IsVisible = false;
            _label.SetBinding(Label.TextProperty, new Binding(nameof(Message), source: this));
            Content = _label;
        }

        public bool IsOpen
        {
            get => (bool)GetValue(IsOpenProperty);
            set => SetValue(IsOpenProperty, value);
        }

        public string Message
        {
            get => (string)GetValue(MessageProperty);
            set => SetValue(MessageProperty, value);
        }

        public Color TextColor
        {
            get => _label.TextColor;
            set => _label.TextColor = value;
        }

        public string FontFamily
        {
            get => _label.FontFamily;
            set => _label.FontFamily = value;
        }

        static async void OnIsOpenChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var snackbar = (Snackbar)bindable;
            snackbar.IsVisible = (bool)newValue;
            if (!snackbar.IsVisible) return;
            var opening = ++snackbar._openings;
            await Task.Delay(OpenMilliseconds);
            // Example: open at 0 s (number 1), close at 1 s, open again at 2 s (number 2). At 4 s
            // the first wait sees 2 and does nothing, and at 6 s the second wait closes it.
            if (opening == snackbar._openings) snackbar.IsOpen = false;
        }
    }
}

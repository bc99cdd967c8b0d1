/*
 * Displays a restaurant through the Name, Type and StarRating elements and turns user gestures
 * into events and a bound command. A tap runs OnClicked, which raises Clicked and then runs the
 * bound Command through OnTap. OnTap checks CanExecute before executing. The swipe handlers only
 * re-raise SwipedUp or SwipedDown. FadeOut and FadeIn animate all three elements together, so
 * callers can await one task.
 */
using MilaLix.DinnerSpinner.ViewModels;
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace MilaLix.DinnerSpinner.Controls
{
	public partial class SpinnerItemView : ContentView
	{
        /// <summary>
        /// Bindable so XAML can supply a RestaurantViewModel. It has no default value or change
        /// callback, so it starts as null.
        /// </summary>
        public static readonly BindableProperty RestaurantProperty = BindableProperty.Create(nameof(Restaurant),
                                                                                              typeof(RestaurantViewModel),
                                                                                              typeof(SpinnerItemView));

        public static readonly BindableProperty CommandProperty = BindableProperty.Create(nameof(Command),
                                                                                          typeof(ICommand),
                                                                                          typeof(SpinnerItemView));

        public static readonly BindableProperty CommandParameterProperty = BindableProperty.Create(nameof(CommandParameter),
                                                                                                   typeof(object),
                                                                                                   typeof(SpinnerItemView));
        public SpinnerItemView()
		{
			InitializeComponent();
		}

        public RestaurantViewModel Restaurant 
        {
            get => (RestaurantViewModel)GetValue(RestaurantProperty);
            set => SetValue(RestaurantProperty, value);
        }

        public async Task FadeOut()
        {
            // Starts all three fades at once and finishes when the slowest does, about 250 ms in
            // total rather than 750.
            await Task.WhenAll(new Task[] 
            {
                Name.FadeTo(0, 250),
                Type.FadeTo(0, 250),
                StarRating.FadeTo(0, 250)
            });
        }

        public async Task FadeIn()
        {
            await Task.WhenAll(new Task[]
            {
                Name.FadeTo(1, 250),
                Type.FadeTo(1, 250),
                StarRating.FadeTo(1, 250)
            });
        }

        public event EventHandler Clicked;

        /// <summary>
        /// Clicked subscribers run before the bound command, so a handler sees the state from
        /// before the command acts.
        /// </summary>
        void RaiseClickedEvent()
        {
            Clicked?.Invoke(this, EventArgs.Empty);
            // OnTap ignores this argument, because its action reads Command and CommandParameter
            // from the bindable properties itself.
            OnTap.Execute(CommandParameter);
        }

        public void OnClicked(object sender, EventArgs e)
        { 
            RaiseClickedEvent();    
        }

        public event EventHandler SwipedUp;

        public void OnSwipedUp(object sender, EventArgs e) 
        {
            SwipedUp?.Invoke(this, EventArgs.Empty);
        }

        public event EventHandler SwipedDown;

        public void OnSwipedDown(object sender, EventArgs e) 
        {
            SwipedDown?.Invoke(this, EventArgs.Empty);
        }

        public ICommand Command
        {
            get => (ICommand)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }

        public object CommandParameter
        {
            get => GetValue(CommandParameterProperty);
            set => SetValue(CommandParameterProperty, value);
        }

        /// <summary>
        /// A null command is skipped without error. Execute runs only when CanExecute returns true
        /// for the same parameter.
        /// </summary>
        public static void Execute(ICommand command, object parameter)
        {
            if (command == null)
                return;

            if (command.CanExecute(parameter))
                command.Execute(parameter);
        }

        void Execute()
        {
            Execute(Command, CommandParameter);
        }

        /// <summary>
        /// Each read builds a new Command whose can-execute check always returns true, so the real
        /// CanExecute check happens in the static Execute.
        /// </summary>
        public Command OnTap => new Command(Execute, () => true);
    }
}

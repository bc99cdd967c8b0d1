/*
 * A slot-machine-style reel of restaurant item views that moves them by vertical translation and
 * scale. StartSpin fades the items out and repeats linear spin-and-reset cycles while the
 * IsSpinning field is true. Once StopSpin clears that field, it runs three slower spins and one
 * eased final spin, then fades the items back in. Each spin animates all six item views in
 * parallel through Task.WhenAll, and ResetSpin returns them to a fixed layout so every cycle
 * starts from the same positions. DisplayThreeItems changes the offsets and SpinnerHeight, and
 * item swipes are re-raised as SwipeSpinUp or SwipeSpinDown only while no spin is running.
 */
using System;
using System.Threading.Tasks;
using MilaLix.DinnerSpinner.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MilaLix.DinnerSpinner.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SpinnerView : ContentView
    {
        /// <summary>
        /// Set by StartSpin and cleared only by StopSpin; it ends the open-ended loop in StartSpin
        /// and blocks the swipe events while true.
        /// </summary>
        public bool IsSpinning;

        /// <summary>
        /// Container heights for the three-item and five-item layouts; UpdateDisplaySize copies one
        /// of them into SpinnerHeight.
        /// </summary>
        private static readonly double _heightThreeItems = 265;
        private static readonly double _heightFiveItems = 440;

        /// <summary>
        /// Defaults to the five-item height, matching DisplayThreeItems defaulting to false.
        /// </summary>
        public static readonly BindableProperty SpinnerHeightProperty = BindableProperty.Create(nameof(SpinnerHeight), typeof(double), typeof(SpinnerView), _heightFiveItems,
            defaultBindingMode: BindingMode.TwoWay);
        /// <summary>
        /// UpdateDisplaySize runs only when the value actually changes, so the default false never
        /// triggers it.
        /// </summary>
        public static readonly BindableProperty DisplayThreeItemsProperty = BindableProperty.Create(nameof(DisplayThreeItems), typeof(bool), typeof(SpinnerView),
            defaultBindingMode: BindingMode.TwoWay, propertyChanged: UpdateDisplaySize);
        /// <summary>
        /// The five restaurant slots are plain two-way bindable values with no change callback;
        /// nothing in this class reads them.
        /// </summary>
        public static readonly BindableProperty Restaurant1Property = BindableProperty.Create(nameof(Restaurant1), typeof(RestaurantViewModel), typeof(SpinnerView), defaultBindingMode: BindingMode.TwoWay);
        public static readonly BindableProperty Restaurant2Property = BindableProperty.Create(nameof(Restaurant2), typeof(RestaurantViewModel), typeof(SpinnerView), defaultBindingMode: BindingMode.TwoWay);
        public static readonly BindableProperty Restaurant3Property = BindableProperty.Create(nameof(Restaurant3), typeof(RestaurantViewModel), typeof(SpinnerView), defaultBindingMode: BindingMode.TwoWay);
        public static readonly BindableProperty Restaurant4Property = BindableProperty.Create(nameof(Restaurant4), typeof(RestaurantViewModel), typeof(SpinnerView), defaultBindingMode: BindingMode.TwoWay);
        public static readonly BindableProperty Restaurant5Property = BindableProperty.Create(nameof(Restaurant5), typeof(RestaurantViewModel), typeof(SpinnerView), defaultBindingMode: BindingMode.TwoWay);

        /// <summary>
        /// Raised with EventArgs.Empty from any item swipe while not spinning; the listener decides
        /// whether to call StartSpin.
        /// </summary>
        public event EventHandler SwipeSpinUp;
        public event EventHandler SwipeSpinDown;

        /// <summary>
        /// Duration in milliseconds for the steady spins, the final spin and the eased final reset.
        /// </summary>
        private readonly uint _animationDurationDefault = 125;

        /// <summary>
        /// Expose the XAML-named items; Item_Extra has no such accessor.
        /// </summary>
        public SpinnerItemView Item1 => Item_1;
        public SpinnerItemView Item2 => Item_2;
        public SpinnerItemView Item3 => Item_3;
        public SpinnerItemView Item4 => Item_4;
        public SpinnerItemView Item5 => Item_5;

        public SpinnerView()
		{
			InitializeComponent();

            // Each of the five items forwards its swipes to the same two handlers; Item_Extra is
            // not subscribed.
            Item1.SwipedUp += ItemSwipedUp;
            Item1.SwipedDown += ItemSwipedDown;
            Item2.SwipedUp += ItemSwipedUp;
            Item2.SwipedDown += ItemSwipedDown;
            Item3.SwipedUp += ItemSwipedUp;
            Item3.SwipedDown += ItemSwipedDown;
            Item4.SwipedUp += ItemSwipedUp;
            Item4.SwipedDown += ItemSwipedDown;
            Item5.SwipedUp += ItemSwipedUp;
            Item5.SwipedDown += ItemSwipedDown;
        }

        public double SpinnerHeight
        {
            get { return (double)GetValue(SpinnerHeightProperty); }
            set { SetValue(SpinnerHeightProperty, value); }
        }

        public bool DisplayThreeItems
        {
            get { return (bool)GetValue(DisplayThreeItemsProperty); }
            set { SetValue(DisplayThreeItemsProperty, value); }
        }

        /// <summary>
        /// Property-changed callback for DisplayThreeItems; it reads the new value back through the
        /// property rather than casting newValue.
        /// </summary>
        private static void UpdateDisplaySize(BindableObject bindable, object oldValue, object newValue)
        {
            if (bindable != null && newValue != null)
            {
                var view = (SpinnerView)bindable;

                // With three items the height becomes 265, otherwise 440.
                view.SpinnerHeight = view.DisplayThreeItems ? _heightThreeItems : _heightFiveItems;

                // Switching back to five items only changes the height here; the item offsets are
                // replaced by the next ResetSpin.
                if (view.DisplayThreeItems)
                {
                    view.SetPositionForThreeItems();
                }
            }
        }

        public RestaurantViewModel Restaurant1
        {
            get { return (RestaurantViewModel)GetValue(Restaurant1Property); }
            set { SetValue(Restaurant1Property, value); }
        }

        public RestaurantViewModel Restaurant2
        {
            get { return (RestaurantViewModel)GetValue(Restaurant2Property); }
            set { SetValue(Restaurant2Property, value); }
        }

        public RestaurantViewModel Restaurant3
        {
            get { return (RestaurantViewModel)GetValue(Restaurant3Property); }
            set { SetValue(Restaurant3Property, value); }
        }

        public RestaurantViewModel Restaurant4
        {
            get { return (RestaurantViewModel)GetValue(Restaurant4Property); }
            set { SetValue(Restaurant4Property, value); }
        }

        public RestaurantViewModel Restaurant5
        {
            get { return (RestaurantViewModel)GetValue(Restaurant5Property); }
            set { SetValue(Restaurant5Property, value); }
        }

        /// <summary>
        /// A nullable isSwipeUp counts as up only when it is true; null and false both spin down.
        /// </summary>
        public async Task StartSpin(bool? isSwipeUp = false)
        {
            // A call made while the flag is already set returns at once without starting a second
            // animation loop.
            if (!IsSpinning)
            {
                IsSpinning = true;

                var animationDuration = _animationDurationDefault;

                // The items fade out first, and ResetSpin then places them at the start layout for
                // the chosen direction with zero duration.
                await FadeOut();

                await ResetSpin(isSwipeUp);

                // Do first spins at original speed indefinitely while IsSpinning == true
                while (IsSpinning)
                {
                    // Each pass moves the reel one step at 125 ms and snaps it back, so it keeps
                    // cycling until StopSpin clears the flag.
                    await Spin(_animationDurationDefault, isSwipeUp);

                    await ResetSpin(isSwipeUp);
                }

                // Each spin afterwards is a little bit slower
                for (var i = 1; i < 4; i++)
                {
                    // The duration grows by i*100 on top of the previous value: 125 becomes 225,
                    // then 425, then 725 ms.
                    animationDuration = animationDuration + (uint)(i * 100);

                    await Spin(animationDuration, isSwipeUp);

                    await ResetSpin(isSwipeUp);
                }

                animationDuration = _animationDurationDefault;

                // The final spin uses SinOut easing and offsets reduced by 67.5 and 63.75, so the
                // items stop short of a full step.
                await Spin(animationDuration, isSwipeUp, isLastSpin: true);

                // Unlike the other resets, this one animates over 125 ms with SinIn easing, so the
                // items glide back to rest instead of jumping.
                await ResetSpin(isSwipeUp, animationDuration);

                await FadeIn();
            }
        }

        /// <summary>
        /// Only a true isSwipeUp selects SpinUp; every other value selects SpinDown.
        /// </summary>
        public async Task Spin(uint animationDuration, bool? isSwipeUp = false, bool isLastSpin = false)
        {
            if (isSwipeUp == true)
            {
                await SpinUp(animationDuration, isLastSpin);
            }
            else
            {
                await SpinDown(animationDuration, isLastSpin);
            }
        }

        public async Task SpinDown(uint animationDuration, bool isLastSpin = false)
        {
            // Target offsets for items on the edge and items nearer the centre. With five items a
            // full step goes from the reset position 0 to 90 or 85.
            double displayThreeItems = DisplayThreeItems ? 5 : 90;
            double displayThreeItemsToCenter = DisplayThreeItems ? 0 : 85;

            // Linear easing keeps the repeated spins flowing into each other; only the last spin
            // decelerates.
            var easing = isLastSpin ? Easing.SinOut : Easing.Linear;
            
            if (isLastSpin == true)
            {
                // Five items: 90-67.5 = 22.5 and 85-63.75 = 21.25; three items: 5-67.5 = -62.5 and
                // 0-63.75 = -63.75.
                displayThreeItems -= 67.5;
                displayThreeItemsToCenter -= 63.75;

                // The scales here lie between the reset scales and the full-step scales, so the
                // last spin ends between two slots.
                await Task.WhenAll(
                    Item_Extra.TranslateTo(0, displayThreeItems, animationDuration, easing),
                    Item_Extra.ScaleTo(0.86, animationDuration, easing),
                    Item_1.TranslateTo(0, displayThreeItemsToCenter, animationDuration, easing),
                    Item_1.ScaleTo(0.91, animationDuration, easing),
                    Item_2.TranslateTo(0, displayThreeItems, animationDuration, easing),
                    Item_2.ScaleTo(0.96, animationDuration, easing),
                    Item_3.TranslateTo(0, displayThreeItems, animationDuration, easing),
                    Item_3.ScaleTo(0.99, animationDuration, easing),
                    Item_4.TranslateTo(0, displayThreeItemsToCenter, animationDuration, easing),
                    Item_4.ScaleTo(0.94, animationDuration, easing),
                    Item_5.TranslateTo(0, displayThreeItemsToCenter, animationDuration, easing),
                    Item_5.ScaleTo(0.89, animationDuration, easing)
                );
            }
            else
            {
                // Each item takes the scale held by the next item down at reset, so the largest
                // scale of 1 moves from Item_3 to Item_2.
                await Task.WhenAll(
                    Item_Extra.TranslateTo(0, displayThreeItems, animationDuration, easing),
                    Item_Extra.ScaleTo(0.9, animationDuration, easing),
                    Item_1.TranslateTo(0, displayThreeItemsToCenter, animationDuration, easing),
                    Item_1.ScaleTo(0.95, animationDuration, easing),
                    Item_2.TranslateTo(0, displayThreeItems, animationDuration, easing),
                    Item_2.ScaleTo(1, animationDuration, easing),
                    Item_3.TranslateTo(0, displayThreeItems, animationDuration, easing),
                    Item_3.ScaleTo(0.95, animationDuration, easing),
                    Item_4.TranslateTo(0, displayThreeItemsToCenter, animationDuration, easing),
                    Item_4.ScaleTo(0.9, animationDuration, easing),
                    Item_5.TranslateTo(0, displayThreeItemsToCenter, animationDuration, easing),
                    Item_5.ScaleTo(0.85, animationDuration, easing)
                );
            }
        }

        /// <summary>
        /// Mirrors SpinDown with negative offsets: a full step with five items goes from 0 to -90
        /// or -85.
        /// </summary>
        public async Task SpinUp(uint animationDuration, bool isLastSpin = false)
        {
            double displayThreeItems = DisplayThreeItems ? -175 : -90;
            double displayThreeItemsToCenter = DisplayThreeItems ? -170 : -85;

            // ResetSpin puts Item_Extra at 440+90 = 530 before an upward spin, so moving it to 440
            // is one 90-unit step, like the other items.
            var containerHeight = _heightFiveItems;

            var easing = isLastSpin ? Easing.SinOut : Easing.Linear;

            if (isLastSpin == true)
            {
                // Five items: -90+67.5 = -22.5 and -85+63.75 = -21.25. Item_Extra moves from 530
                // to 507.5, which is also 22.5 units.
                displayThreeItems += 67.5;
                displayThreeItemsToCenter += 63.75;
                containerHeight = _heightFiveItems + 67.5;

                // The intermediate scales follow the same pattern as in SpinDown, in the reverse
                // direction.
                await Task.WhenAll(
                    Item_Extra.TranslateTo(0, containerHeight, animationDuration, easing),
                    Item_Extra.ScaleTo(0.86, animationDuration, easing),
                    Item_1.TranslateTo(0, displayThreeItemsToCenter, animationDuration, easing),
                    Item_1.ScaleTo(0.89, animationDuration, easing),
                    Item_2.TranslateTo(0, displayThreeItemsToCenter, animationDuration, easing),
                    Item_2.ScaleTo(0.94, animationDuration, easing),
                    Item_3.TranslateTo(0, displayThreeItems, animationDuration, easing),
                    Item_3.ScaleTo(0.99, animationDuration, easing),
                    Item_4.TranslateTo(0, displayThreeItems, animationDuration, easing),
                    Item_4.ScaleTo(0.96, animationDuration, easing),
                    Item_5.TranslateTo(0, displayThreeItemsToCenter, animationDuration, easing),
                    Item_5.ScaleTo(0.91, animationDuration, easing)
                );
            }
            else
            {
                // Each item takes the scale held by the previous item at reset, so the largest
                // scale of 1 moves from Item_3 to Item_4.
                await Task.WhenAll(
                    Item_Extra.TranslateTo(0, containerHeight, animationDuration, easing),
                    Item_Extra.ScaleTo(0.9, animationDuration, easing),
                    Item_1.TranslateTo(0, displayThreeItemsToCenter, animationDuration, easing),
                    Item_1.ScaleTo(0.85, animationDuration, easing),
                    Item_2.TranslateTo(0, displayThreeItemsToCenter, animationDuration, easing),
                    Item_2.ScaleTo(0.9, animationDuration, easing),
                    Item_3.TranslateTo(0, displayThreeItems, animationDuration, easing),
                    Item_3.ScaleTo(0.95, animationDuration, easing),
                    Item_4.TranslateTo(0, displayThreeItems, animationDuration, easing),
                    Item_4.ScaleTo(1, animationDuration, easing),
                    Item_5.TranslateTo(0, displayThreeItemsToCenter, animationDuration, easing),
                    Item_5.ScaleTo(0.95, animationDuration, easing)
                );
            }
        }

        /// <summary>
        /// With the default duration of 0, every translation snaps into place immediately.
        /// </summary>
        public async Task ResetSpin(bool? isSwipeUp = false, uint animationDuration = 0)
        {
            // Both offsets are -90 with three items and 0 with five, so the split between edge and
            // centre items matters only in the spin methods.
            var displayThreeItems = DisplayThreeItems ? -90 : 0;
            var displayThreeItemsToCenter = DisplayThreeItems ? -90 : 0;
            // Before an upward spin Item_Extra is placed below the five-item height at 530;
            // otherwise it shares the edge offset.
            var containerHeight = isSwipeUp == true ? _heightFiveItems + 90 : displayThreeItems;

            // A non-zero duration comes only from the final reset in StartSpin, which then eases
            // in.
            var easing = animationDuration != 0 ? Easing.SinIn : Easing.Linear;

            // Scales always use a duration of 0 and return at once, even when the translations are
            // animated.
            await Task.WhenAll(
                Item_Extra.TranslateTo(0, containerHeight, animationDuration, easing),
                Item_Extra.ScaleTo(0.85, 0, easing),
                Item_1.TranslateTo(0, displayThreeItemsToCenter, animationDuration, easing),
                Item_1.ScaleTo(0.9, 0, easing),
                Item_2.TranslateTo(0, displayThreeItems, animationDuration, easing),
                Item_2.ScaleTo(0.95, 0, easing),
                Item_3.TranslateTo(0, displayThreeItems, animationDuration, easing),
                Item_3.ScaleTo(1, 0, easing),
                Item_4.TranslateTo(0, displayThreeItemsToCenter, animationDuration, easing),
                Item_4.ScaleTo(0.95, 0, easing),
                Item_5.TranslateTo(0, displayThreeItemsToCenter, animationDuration, easing),
                Item_5.ScaleTo(0.9, 0, easing)
            );
        }

        /// <summary>
        /// This only clears the flag. The current pass, the three slower spins and the final spin
        /// still run before StartSpin completes.
        /// </summary>
        public void StopSpin()
        {
            IsSpinning = false;
        }

        /// <summary>
        /// Called from UpdateDisplaySize. The translations are started but not awaited, and with a
        /// duration of 0 they jump straight to their targets.
        /// </summary>
        public void SetPositionForThreeItems()
        {
            var topEdge = -90;
            var centerEdge = -85;

            Item_Extra.TranslateTo(0, topEdge, 0);
            Item_1.TranslateTo(0, centerEdge, 0);
            Item_2.TranslateTo(0, topEdge, 0);
            Item_3.TranslateTo(0, topEdge, 0);
            Item_4.TranslateTo(0, centerEdge, 0);
            Item_5.TranslateTo(0, centerEdge, 0);
        }

        /// <summary>
        /// Runs each item's own fade in parallel and completes only when all six have finished.
        /// </summary>
        public async Task FadeOut()
        {
            await Task.WhenAll(Item_Extra.FadeOut(), Item_1.FadeOut(), Item_2.FadeOut(), Item_3.FadeOut(), Item_4.FadeOut(), Item_5.FadeOut());
        }

        public async Task FadeIn()
        {
            await Task.WhenAll(Item_Extra.FadeIn(), Item_1.FadeIn(), Item_2.FadeIn(), Item_3.FadeIn(), Item_4.FadeIn(), Item_5.FadeIn());
        }

        /// <summary>
        /// Takes the framework SwipedEventArgs and goes through the same spin check as item swipes.
        /// </summary>
        private void OnSwipedUp(object sender, SwipedEventArgs e)
        {
            RaiseSwipedUpEvent();
        }

        private void OnSwipedDown(object sender, SwipedEventArgs e)
        {
            RaiseSwipedDownEvent();
        }

        /// <summary>
        /// Item swipes from all five items end up here, whatever the sender is.
        /// </summary>
        private void ItemSwipedUp(object sender, EventArgs e)
        {
            RaiseSwipedUpEvent();
        }

        private void ItemSwipedDown(object sender, EventArgs e)
        {
            RaiseSwipedDownEvent();
        }

        /// <summary>
        /// Swipes made during the open-ended loop are ignored rather than queued.
        /// </summary>
        private void RaiseSwipedUpEvent()
        {
            if (!IsSpinning)
            {
                this.SwipeSpinUp?.Invoke(this, EventArgs.Empty);
            }
        }

        private void RaiseSwipedDownEvent()
        {
            if (!IsSpinning)
            {
                this.SwipeSpinDown?.Invoke(this, EventArgs.Empty);
            }
        }
    }
}

// Stand-ins for the Xamarin.Forms add-ons this app uses (PancakeView, FFImageLoading.Svg.Forms, TouchEffect) and for
// Xamarin.Forms' iOS platform configuration, written for this app. They draw nothing.
using System.Collections.Generic;
using System.Windows.Input;
using Xamarin.Forms;

namespace Xamarin.Forms.PancakeView
{
    public class PancakeView : ContentView
    {
        /// <summary>
        /// Plain properties here, so they can't be bound or styled, unlike PancakeView, where these
        /// are bindable properties.
        /// </summary>
        public object BackgroundGradientAngle { get; set; }
        public object BackgroundGradientStops { get; set; }
        public object BorderColor { get; set; }
        public object BorderThickness { get; set; }
        public object CornerRadius { get; set; }
        public bool HasShadow { get; set; }
    }

    public class GradientStopCollection : List<GradientStop> { }

    public class GradientStop
    {
        public float Offset { get; set; }
        public object Color { get; set; }
    }
}

namespace FFImageLoading.Svg.Forms
{
    // An image view whose Source is a "resource://" name of an embedded SVG.
    public class SvgCachedImage : View
    {
        /// <summary>
        /// A plain string in this stub, whereas FFImageLoading's SvgCachedImage takes an
        /// ImageSource through a bindable property.
        /// </summary>
        public string Source { get; set; }
        public object Aspect { get; set; }
    }
}

namespace TouchEffect
{
    // A tap on the element that carries the Command runs it.
    public class TouchEff : RoutingEffect
    {
        public static readonly BindableProperty CommandProperty = BindableProperty.CreateAttached("Command", typeof(ICommand), typeof(TouchEff));
        public static readonly BindableProperty PressedAnimationDurationProperty = BindableProperty.CreateAttached("PressedAnimationDuration", typeof(int), typeof(TouchEff));
        public static readonly BindableProperty RegularAnimationDurationProperty = BindableProperty.CreateAttached("RegularAnimationDuration", typeof(int), typeof(TouchEff));
        public static readonly BindableProperty PressedOpacityProperty = BindableProperty.CreateAttached("PressedOpacity", typeof(double), typeof(TouchEff), 1d);
        public static readonly BindableProperty PressedScaleProperty = BindableProperty.CreateAttached("PressedScale", typeof(double), typeof(TouchEff), 1d);
        public static readonly BindableProperty RippleCountProperty = BindableProperty.CreateAttached("RippleCount", typeof(int), typeof(TouchEff));

        public TouchEff() : base("TouchEffect." + nameof(TouchEff)) { }

        public static ICommand GetCommand(BindableObject bindable) => (ICommand)bindable.GetValue(CommandProperty);
    }
}

namespace Xamarin.Forms.PlatformConfiguration.iOSSpecific
{
    public static class Page
    {
        public static readonly BindableProperty UseSafeAreaProperty = BindableProperty.CreateAttached("UseSafeArea", typeof(bool), typeof(Page));
    }
}

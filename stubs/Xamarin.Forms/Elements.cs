// Stand-in for Xamarin.Forms, written for this app: the element tree, pages and Shell navigation. It draws nothing;
// the phone host reads the tree. Layout and look values that no code reads are kept as they are written.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Xamarin.Forms
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ContentPropertyAttribute : Attribute
    {
        public ContentPropertyAttribute(string name) { Name = name; }
        public string Name { get; }
    }

    public class Element : BindableObject
    {
        internal readonly List<Element> LogicalChildren = new List<Element>();
        internal Dictionary<string, object> NameScope;

        public Element Parent { get; set; }
        public IList<Effect> Effects { get; } = new List<Effect>();

        internal void SetChild(Element oldChild, Element newChild)
        {
            if (oldChild != null) { LogicalChildren.Remove(oldChild); oldChild.Parent = null; }
            if (newChild == null) return;
            LogicalChildren.Add(newChild);
            newChild.Parent = this;
            newChild.InheritBindingContext(BindingContext);
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            foreach (var child in LogicalChildren.ToArray()) child.InheritBindingContext(BindingContext);
        }
    }

    // A list whose items become children of its owner, so that they take its binding context.
    sealed class ElementCollection<T> : Collection<T>
    {
        readonly Element _owner;
        internal ElementCollection(Element owner) { _owner = owner; }
        protected override void InsertItem(int index, T item) { base.InsertItem(index, item); _owner.SetChild(null, item as Element); }
        protected override void RemoveItem(int index) { _owner.SetChild(this[index] as Element, null); base.RemoveItem(index); }
    }

    public static class NameScopeExtensions
    {
        public static T FindByName<T>(this Element element, string name)
            => element.NameScope != null && element.NameScope.TryGetValue(name, out var found) ? (T)found : default;
    }

    public class VisualElement : Element
    {
        public static readonly BindableProperty IsVisibleProperty = BindableProperty.Create(nameof(IsVisible), typeof(bool), typeof(VisualElement), true);
        public static readonly BindableProperty IsEnabledProperty = BindableProperty.Create(nameof(IsEnabled), typeof(bool), typeof(VisualElement), true);
        public static readonly BindableProperty HeightRequestProperty = BindableProperty.Create(nameof(HeightRequest), typeof(double), typeof(VisualElement), -1d);

        public bool IsVisible { get => (bool)GetValue(IsVisibleProperty); set => SetValue(IsVisibleProperty, value); }
        public bool IsEnabled { get => (bool)GetValue(IsEnabledProperty); set => SetValue(IsEnabledProperty, value); }
        public double HeightRequest { get => (double)GetValue(HeightRequestProperty); set => SetValue(HeightRequestProperty, value); }
        public double WidthRequest { get; set; } = -1;
        public double Opacity { get; set; } = 1;
        public double Scale { get; set; } = 1;
        public double Rotation { get; set; }
        public double TranslationX { get; set; }
        public double TranslationY { get; set; }
        public object BackgroundColor { get; set; }
        public Style Style { get; set; }
        public ResourceDictionary Resources { get; set; }
        /// <summary>
        /// Each element gets its own ShellNavigation, which always acts on the current item of
        /// Shell.Current; in Xamarin.Forms this reaches the navigation of the page the element is
        /// in.
        /// </summary>
        public INavigation Navigation { get; } = new ShellNavigation();
    }

    public class View : VisualElement
    {
        public View() { GestureRecognizers = new ElementCollection<IGestureRecognizer>(this); }
        public IList<IGestureRecognizer> GestureRecognizers { get; }
        public object Margin { get; set; }
        public object HorizontalOptions { get; set; }
        public object VerticalOptions { get; set; }
    }

    public abstract class Layout : View
    {
        public object Padding { get; set; }
        public bool IsClippedToBounds { get; set; }
    }

    [ContentProperty(nameof(Children))]
    public abstract class Layout<T> : Layout where T : View
    {
        protected Layout() { Children = new ElementCollection<T>(this); }
        public IList<T> Children { get; }
    }

    [ContentProperty(nameof(Content))]
    public class ContentView : Layout
    {
        View _content;
        public View Content { get => _content; set { SetChild(_content, value); _content = value; } }
    }

    [ContentProperty(nameof(Content))]
    public class ScrollView : Layout
    {
        View _content;
        public View Content { get => _content; set { SetChild(_content, value); _content = value; } }
    }

    public class StackLayout : Layout<View>
    {
        public object Orientation { get; set; }
        public object Spacing { get; set; }
    }

    public class Grid : Layout<View>
    {
        public static readonly BindableProperty ColumnProperty = BindableProperty.CreateAttached("Column", typeof(int), typeof(Grid));
        public List<ColumnDefinition> ColumnDefinitions { get; } = new List<ColumnDefinition>();
    }

    public sealed class ColumnDefinition
    {
        public object Width { get; set; }
    }

    public enum GridUnitType { Absolute, Star, Auto }

    public struct GridLength
    {
        public GridLength(double value, GridUnitType type) { Value = value; GridUnitType = type; }
        public double Value { get; }
        public GridUnitType GridUnitType { get; }
    }

    public class AbsoluteLayout : Layout<View>
    {
        public static readonly BindableProperty LayoutBoundsProperty = BindableProperty.CreateAttached("LayoutBounds", typeof(object), typeof(AbsoluteLayout));
        public static readonly BindableProperty LayoutFlagsProperty = BindableProperty.CreateAttached("LayoutFlags", typeof(object), typeof(AbsoluteLayout));
    }

    public class RelativeLayout : Layout<View>
    {
        public static readonly BindableProperty XConstraintProperty = BindableProperty.CreateAttached("XConstraint", typeof(Constraint), typeof(RelativeLayout));
        public static readonly BindableProperty YConstraintProperty = BindableProperty.CreateAttached("YConstraint", typeof(Constraint), typeof(RelativeLayout));
        public static readonly BindableProperty WidthConstraintProperty = BindableProperty.CreateAttached("WidthConstraint", typeof(Constraint), typeof(RelativeLayout));
    }

    public sealed class Constraint
    {
        internal string Type;
        internal double Factor, Constant;
    }

    /// <summary>
    /// Has no Content here, unlike the Forms ContentPresenter, which shows the templated page's
    /// content; the phone host puts in the page content itself.
    /// </summary>
    public class ContentPresenter : Layout { }

    public class Label : View
    {
        public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(Label));
        FormattedString _formattedText;

        public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }
        public FormattedString FormattedText { get => _formattedText; set { SetChild(_formattedText, value); _formattedText = value; } }
        public Color TextColor { get; set; }
        public object FontSize { get; set; }
        public string FontFamily { get; set; }
        public object FontAttributes { get; set; }
        public object LineBreakMode { get; set; }
        public object MaxLines { get; set; }
        public object HorizontalTextAlignment { get; set; }
    }

    [ContentProperty(nameof(Spans))]
    public class FormattedString : Element
    {
        public FormattedString() { Spans = new ElementCollection<Span>(this); }
        public IList<Span> Spans { get; }
    }

    public class Span : Element
    {
        public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(Span));
        public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }
        public object TextColor { get; set; }
    }

    public class Button : View
    {
        public static readonly BindableProperty CommandProperty = BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(Button));
        public ICommand Command { get => (ICommand)GetValue(CommandProperty); set => SetValue(CommandProperty, value); }
        public string Text { get; set; }
        public event EventHandler Clicked;

        /// <summary>
        /// Unlike Forms, this checks neither IsEnabled nor the command's CanExecute and passes null
        /// to the command. It also never sets IsEnabled from CanExecute.
        /// </summary>
        public void SendClicked()
        {
            Clicked?.Invoke(this, EventArgs.Empty);
            Command?.Execute(null);
        }
    }

    public class SearchBar : View
    {
        public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(SearchBar), defaultBindingMode: BindingMode.TwoWay);
        public static readonly BindableProperty PlaceholderProperty = BindableProperty.Create(nameof(Placeholder), typeof(string), typeof(SearchBar));
        public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }
        public string Placeholder { get => (string)GetValue(PlaceholderProperty); set => SetValue(PlaceholderProperty, value); }
    }

    public class ImageSource
    {
        internal string Name;
        /// <summary>
        /// Only keeps the string as a name, where Forms makes a file or URI image source from it;
        /// FromStream below never calls its function.
        /// </summary>
        public static implicit operator ImageSource(string source) => new ImageSource { Name = source };
        public static ImageSource FromStream(Func<Stream> stream) => new ImageSource { Name = "(stream)" };
    }

    public class Image : View
    {
        public static readonly BindableProperty SourceProperty = BindableProperty.Create(nameof(Source), typeof(ImageSource), typeof(Image));
        public ImageSource Source { get => (ImageSource)GetValue(SourceProperty); set => SetValue(SourceProperty, value); }
        public object Aspect { get; set; }
    }

    public class Effect { }

    public class RoutingEffect : Effect
    {
        /// <summary>
        /// The effect id is dropped, so no platform effect is looked up or attached, unlike Forms,
        /// which resolves the registered effect of that name.
        /// </summary>
        protected RoutingEffect(string effectId) { }
    }

    public interface IGestureRecognizer { }

    public class GestureRecognizer : Element, IGestureRecognizer { }

    public sealed class TapGestureRecognizer : GestureRecognizer
    {
        public static readonly BindableProperty CommandProperty = BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(TapGestureRecognizer));
        public ICommand Command { get => (ICommand)GetValue(CommandProperty); set => SetValue(CommandProperty, value); }
        public event EventHandler Tapped;

        /// <summary>
        /// Runs the command without asking CanExecute and with a null parameter, where Forms checks
        /// CanExecute and passes CommandParameter; the event here gets empty args, not
        /// TappedEventArgs.
        /// </summary>
        internal void SendTapped(View sender)
        {
            Command?.Execute(null);
            Tapped?.Invoke(sender, EventArgs.Empty);
        }
    }

    [Flags]
    public enum SwipeDirection { Right = 1, Left = 2, Up = 4, Down = 8 }

    public class SwipedEventArgs : EventArgs
    {
        public SwipedEventArgs(object parameter, SwipeDirection direction) { Parameter = parameter; Direction = direction; }
        public object Parameter { get; }
        public SwipeDirection Direction { get; }
    }

    public sealed class SwipeGestureRecognizer : GestureRecognizer
    {
        public SwipeDirection Direction { get; set; }
        public event EventHandler<SwipedEventArgs> Swiped;
        /// <summary>
        /// Only the Swiped event fires, with a null parameter; this stub has no Command, unlike the
        /// Forms recognizer.
        /// </summary>
        internal void SendSwiped(View sender, SwipeDirection direction) => Swiped?.Invoke(sender, new SwipedEventArgs(null, direction));
    }

    public class Page : VisualElement
    {
        public static readonly BindableProperty TitleProperty = BindableProperty.Create(nameof(Title), typeof(string), typeof(Page));
        public string Title { get => (string)GetValue(TitleProperty); set => SetValue(TitleProperty, value); }

        protected virtual void OnAppearing() { }
        protected virtual void OnDisappearing() { }
        /// <summary>
        /// Only the overrides run; the Page Appearing and Disappearing events of Forms do not exist
        /// here.
        /// </summary>
        public void SendAppearing() => OnAppearing();
        public void SendDisappearing() => OnDisappearing();
    }

    [ContentProperty(nameof(Content))]
    public class ContentPage : Page
    {
        View _content;
        ControlTemplate _controlTemplate;
        internal View TemplateRoot;

        public View Content { get => _content; set { SetChild(_content, value); _content = value; } }

        public ControlTemplate ControlTemplate
        {
            get => _controlTemplate;
            set
            {
                _controlTemplate = value;
                var root = value?.Create(this);
                SetChild(TemplateRoot, root);
                TemplateRoot = root;
            }
        }
    }

    public class ControlTemplate
    {
        internal readonly Func<Element, View> Create;
        internal ControlTemplate(Func<Element, View> create) { Create = create; }
    }

    public class Application : Element
    {
        Page _mainPage;

        public Application() { Current = this; }

        public static Application Current { get; set; }
        public ResourceDictionary Resources { get; set; } = new ResourceDictionary();
        public Page MainPage { get => _mainPage; set { SetChild(_mainPage, value); _mainPage = value; } }

        protected virtual void OnStart() { }
        protected virtual void OnSleep() { }
        protected virtual void OnResume() { }
        internal void SendStart() => OnStart();
        internal void SendSleep() => OnSleep();
    }

    public class ResourceDictionary : Dictionary<string, object>
    {
        public void Add(Style implicitStyle) => this[implicitStyle.TargetType.ToString()] = implicitStyle;
    }

    [ContentProperty(nameof(Setters))]
    public sealed class Style
    {
        public object TargetType { get; set; }
        public Style BasedOn { get; set; }
        public IList<Setter> Setters { get; } = new List<Setter>();
    }

    public sealed class Setter
    {
        public object Property { get; set; }
        public object Value { get; set; }
    }

    public struct Color
    {
        public static readonly Color Transparent = new Color(1, 1, 1, 0), Black = new Color(0, 0, 0), White = new Color(1, 1, 1),
            Gray = FromHex("#808080"), Red = new Color(1, 0, 0), Green = FromHex("#008000");

        public Color(double r, double g, double b, double a = 1) { R = r; G = g; B = b; A = a; }
        public double R { get; }
        public double G { get; }
        public double B { get; }
        public double A { get; }

        public static Color FromHex(string hex)
        {
            // Reads the digits as RGB with alpha 1, so "#808080" gives 128/255 per channel. Forms
            // also reads #RGB, #ARGB and #AARRGGBB; here an eight-digit string loses its alpha
            // byte, and a three-digit one is read as a plain number.
            var value = Convert.ToUInt32(hex.TrimStart('#'), 16);
            return new Color((value >> 16 & 255) / 255.0, (value >> 8 & 255) / 255.0, (value & 255) / 255.0);
        }
    }

    public interface INavigation
    {
        Task PushAsync(Page page);
        Task<Page> PopAsync();
    }

    // The navigation of a page inside the app's Shell.
    sealed class ShellNavigation : INavigation
    {
        public Task PushAsync(Page page)
        {
            var shell = Shell.Current;
            shell.Change(() => { shell.CurrentItem.Stack.Add(page); shell.CurrentItem.SetChild(null, page); });
            return Task.CompletedTask;
        }

        public Task<Page> PopAsync()
        {
            var shell = Shell.Current;
            var stack = shell.CurrentItem.Stack;
            var page = stack.Count > 1 ? stack[stack.Count - 1] : null;
            if (page != null) shell.Change(() => { stack.Remove(page); shell.CurrentItem.SetChild(page, null); });
            return Task.FromResult(page);
        }
    }

    public class ShellNavigationState
    {
        public ShellNavigationState(string location) { Location = new Uri(location, UriKind.Relative); }
        public Uri Location { get; }
        public static implicit operator ShellNavigationState(string location) => new ShellNavigationState(location);
    }

    [ContentProperty(nameof(Items))]
    public class Shell : Page
    {
        public static readonly BindableProperty FlyoutBehaviorProperty = BindableProperty.CreateAttached("FlyoutBehavior", typeof(object), typeof(Shell));
        public static readonly BindableProperty NavBarIsVisibleProperty = BindableProperty.CreateAttached("NavBarIsVisible", typeof(bool), typeof(Shell), true);
        public static readonly BindableProperty BackgroundColorProperty = BindableProperty.CreateAttached("BackgroundColor", typeof(object), typeof(Shell));

        ShellItem _currentItem;
        bool _shown;

        public Shell() { Items = new ElementCollection<ShellItem>(this); }

        public static Shell Current => Application.Current?.MainPage as Shell;
        public IList<ShellItem> Items { get; }
        public ShellItem CurrentItem { get => _currentItem ?? Items[0]; set => Change(() => _currentItem = value); }
        public object FlyoutBackgroundColor { get; set; }
        public bool FlyoutIsPresented { get; set; }
        internal Page CurrentPage => CurrentItem.Stack.Last();

        // Shows the item of that route at its root.
        public Task GoToAsync(ShellNavigationState state)
        {
            var route = state.Location.OriginalString.TrimStart('/');
            // Matches only an item's whole route after leading slashes are trimmed, with no query
            // string, relative route or routes registered for pages, all of which Forms Shell
            // handles.
            var item = Items.FirstOrDefault(i => i.Route == route) ?? throw new ArgumentException("No route " + route);
            Change(() =>
            {
                _currentItem = item;
                foreach (var page in item.Stack.Skip(1).ToList()) { item.Stack.Remove(page); item.SetChild(page, null); }
            });
            return Task.CompletedTask;
        }

        internal void Change(Action change)
        {
            var before = CurrentPage;
            change();
            if (_shown && before != CurrentPage) { before.SendDisappearing(); CurrentPage.SendAppearing(); }
        }

        protected override void OnAppearing()
        {
            _shown = true;
            CurrentPage.SendAppearing();
        }
    }

    [ContentProperty(nameof(Items))]
    public class ShellItem : Element
    {
        List<Page> _stack;
        public ShellItem() { Items = new ElementCollection<Page>(this); }
        public IList<Page> Items { get; }
        public string Route { get; set; }
        public bool IsEnabled { get; set; } = true;
        internal List<Page> Stack => _stack ?? (_stack = new List<Page> { Items[0] });
    }

    public class FlyoutItem : ShellItem { }
}

// Stand-in for the phone that hosts the app, written for this app: it runs the Forms stand-in's main loop, starts the
// real App as a platform does, prints the page shown and takes a user's actions from standard input.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using FFImageLoading.Svg.Forms;
using MilaLix.DinnerSpinner;
using TouchEffect;
using Xamarin.Essentials;
using Xamarin.Forms;

public sealed class Phone
{
    readonly TextWriter _out;
    readonly List<View> _taps = new List<View>();
    readonly List<View> _views = new List<View>();

    // Options: --gps LAT,LON  --deny-location  --location-off  --screen WIDTHxHEIGHT@DENSITY
    public Phone(TextWriter output, IList<string> options)
    {
        _out = output;
        DeviceHost.Display = new DisplayInfo(1080, 2340, 2.75);
        DeviceHost.LocationAllowed = !options.Contains("--deny-location");
        DeviceHost.LocationOff = options.Contains("--location-off");
        DeviceHost.Position = null;
        DeviceHost.Network = NetworkAccess.Internet;
        DeviceHost.Opened = line => _out.WriteLine(line);
        double[] Numbers(string option) => options.SkipWhile(o => o != option).Skip(1).FirstOrDefault()?
            .Split(',', 'x', '@').Select(n => double.Parse(n, CultureInfo.InvariantCulture)).ToArray();
        if (Numbers("--gps") is double[] gps) DeviceHost.Position = new Location(gps[0], gps[1]);
        if (Numbers("--screen") is double[] screen) DeviceHost.Display = new DisplayInfo(screen[0], screen[1], screen[2]);
    }

    public App App { get; private set; }

    public static void Main(string[] args) => MainLoop.Run(async () =>
    {
        var phone = new Phone(Console.Out, args);
        phone.Start();
        string line;
        while ((line = await Task.Run(Console.ReadLine)) != null && line.Trim() != "quit")
            await phone.Act(line.Trim());
        phone.Quit();
    });

    // As a platform starts an app: a new process's state, OnStart, then OnAppearing of the page shown.
    public void Start()
    {
        MessagingCenter.ClearSubscribers();
        DependencyService.Clear();
        App = new App();
        App.SendStart();
        App.MainPage.SendAppearing();
        Show();
    }

    public void Quit() => App.SendSleep();

    public async Task Act(string line)
    {
        var words = line.Split(' ', 2);
        var argument = words.Length > 1 ? words[1].Trim() : "";
        switch (words[0])
        {
            case "show": Show(); break;
            case "tap": Screen(); Tap(int.TryParse(argument, out var n) && n >= 1 && n <= _taps.Count ? _taps[n - 1] : null); break;
            case "type": Screen(); if (Enabled(_views.OfType<SearchBar>().FirstOrDefault()) is SearchBar search) search.Text = argument; break;
            case "swipe": Swipe(argument == "up" ? SwipeDirection.Up : SwipeDirection.Down); break;
            // At the root page PopAsync finds no page to pop and nothing changes, whereas
            // Android's back key at the root leaves the app.
            case "back": await Shell.Current.Navigation.PopAsync(); break;
            case "offline": DeviceHost.SetNetwork(NetworkAccess.None); break;
            case "online": DeviceHost.SetNetwork(NetworkAccess.Internet); break;
            case "wait": await Task.Delay(TimeSpan.FromSeconds(double.Parse(argument, CultureInfo.InvariantCulture))); break;
            case "": break;
            default: _out.WriteLine("actions: show, tap N, type TEXT, swipe up, swipe down, back, offline, online, wait SECONDS, quit"); break;
        }
    }

    public void Show()
    {
        foreach (var line in Screen()) _out.WriteLine(line);
    }

    // The visible elements of the page shown, one line each; what can be tapped gets a number.
    public List<string> Screen()
    {
        var page = Shell.Current.CurrentPage;
        var lines = new List<string> { "== " + page.GetType().Name + (string.IsNullOrEmpty(page.Title) ? "" : ": " + page.Title) };
        _taps.Clear();
        _views.Clear();
        Walk((ContentPage)page, page, lines);
        return lines;
    }

    void Walk(ContentPage page, Element element, List<string> lines)
    {
        if (element is VisualElement visual && (!visual.IsVisible || visual.Opacity <= 0 || Clipped(visual))) return;
        var view = element as View;
        if (view != null) _views.Add(view);
        var tappable = view != null && (view is Button || TouchEff.GetCommand(view) != null || view.GestureRecognizers.OfType<TapGestureRecognizer>().Any());
        if (tappable) _taps.Add(view);
        var number = _taps.Count;
        var first = lines.Count;
        switch (element)
        {
            case ContentPage p: Walk(page, p.TemplateRoot ?? p.Content, lines); break;
            case ContentPresenter _: Walk(page, page.Content, lines); break;
            case ContentView c: Walk(page, c.Content, lines); break;
            case ScrollView s: Walk(page, s.Content, lines); break;
            case Layout<View> layout: foreach (var child in layout.Children) Walk(page, child, lines); break;
            case Label label:
                var text = label.FormattedText != null ? string.Concat(label.FormattedText.Spans.Select(s => s.Text)) : label.Text;
                if (!string.IsNullOrWhiteSpace(text)) lines.Add(text);
                break;
            case Button button: lines.Add(button.Text); break;
            case SearchBar search: lines.Add($"search: \"{search.Text}\" placeholder: \"{search.Placeholder}\""); break;
            case Image image when image.Source != null: lines.Add("image: " + image.Source.Name); break;
            case SvgCachedImage svg: lines.Add("image: " + svg.Source.Split('.').Reverse().Skip(1).First()); break;
        }
        if (!tappable) return;
        if (lines.Count > first) lines[first] = $"[{number}] {lines[first]}";
        else _taps.RemoveAt(number - 1);
    }

    // A child of a clipping RelativeLayout shows only inside the layout's height.
    static bool Clipped(VisualElement element)
    {
        if (!(element.Parent is RelativeLayout layout) || !layout.IsClippedToBounds || layout.HeightRequest < 0) return false;
        var y = (element.GetValue(RelativeLayout.YConstraintProperty) as Constraint)?.Constant + element.TranslationY;
        return y < 0 || y >= layout.HeightRequest;
    }

    // A tap on an element that is disabled, or inside a disabled one, does nothing, as on a phone.
    static View Enabled(View view)
    {
        for (Element e = view; e != null; e = e.Parent)
            if (e is VisualElement v && !v.IsEnabled) return null;
        return view;
    }

    void Tap(View view)
    {
        if (Enabled(view) == null) return;
        if (view is Button button) button.SendClicked();
        TouchEff.GetCommand(view)?.Execute(null);
        foreach (var tap in view.GestureRecognizers.OfType<TapGestureRecognizer>()) tap.SendTapped(view);
    }

    void Swipe(SwipeDirection direction)
    {
        Screen();
        // A swipe goes to the first view in tree order whose recognizer has that direction, not to
        // the view under a finger as on a phone. If no view has one, nothing happens.
        var view = _views.FirstOrDefault(v => v.GestureRecognizers.OfType<SwipeGestureRecognizer>().Any(g => g.Direction == direction));
        if (Enabled(view) == null) return;
        foreach (var swipe in view.GestureRecognizers.OfType<SwipeGestureRecognizer>().Where(g => g.Direction == direction))
            swipe.SendSwiped(view, direction);
    }
}

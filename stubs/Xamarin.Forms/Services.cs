// Stand-in for Xamarin.Forms, written for this app: messaging, commands, dependency service, animations and the main loop.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Xamarin.Forms
{
    public static class MessagingCenter
    {
        sealed class Subscription
        {
            public string Message;
            public Type Sender, Args;
            public object Subscriber;
            public Action<object, object> Callback;
        }

        /// <summary>
        /// Subscribers are held by strong reference here, unlike Xamarin.Forms, which keeps weak
        /// references, so a subscriber that never unsubscribes stays reachable.
        /// </summary>
        static readonly List<Subscription> _subscriptions = new List<Subscription>();

        public static void Subscribe<TSender>(object subscriber, string message, Action<TSender> callback, TSender source = null) where TSender : class
            => Add(subscriber, message, typeof(TSender), null, (sender, args) => { if (source == null || sender == source) callback((TSender)sender); });

        public static void Subscribe<TSender, TArgs>(object subscriber, string message, Action<TSender, TArgs> callback, TSender source = null) where TSender : class
            => Add(subscriber, message, typeof(TSender), typeof(TArgs), (sender, args) => { if (source == null || sender == source) callback((TSender)sender, (TArgs)args); });

        public static void Send<TSender>(TSender sender, string message) where TSender : class => Raise(message, typeof(TSender), null, sender, null);

        public static void Send<TSender, TArgs>(TSender sender, string message, TArgs args) where TSender : class => Raise(message, typeof(TSender), typeof(TArgs), sender, args);

        public static void Unsubscribe<TSender>(object subscriber, string message) where TSender : class => Remove(subscriber, message, typeof(TSender), null);

        public static void Unsubscribe<TSender, TArgs>(object subscriber, string message) where TSender : class => Remove(subscriber, message, typeof(TSender), typeof(TArgs));

        // A phone host starting a new app starts with no subscriptions, as a new process would.
        internal static void ClearSubscribers() => _subscriptions.Clear();

        static void Add(object subscriber, string message, Type sender, Type args, Action<object, object> callback)
            => _subscriptions.Add(new Subscription { Subscriber = subscriber, Message = message, Sender = sender, Args = args, Callback = callback });

        static void Remove(object subscriber, string message, Type sender, Type args)
            => _subscriptions.RemoveAll(s => s.Subscriber == subscriber && s.Message == message && s.Sender == sender && s.Args == args);

        static void Raise(string message, Type sender, Type args, object source, object value)
        {
            foreach (var s in _subscriptions.Where(s => s.Message == message && s.Sender == sender && s.Args == args).ToList())
                if (_subscriptions.Contains(s)) s.Callback(source, value);
        }
    }

    public class Command : ICommand
    {
        readonly Action<object> _execute;
        readonly Func<object, bool> _canExecute;

        public Command(Action<object> execute, Func<object, bool> canExecute = null) { _execute = execute; _canExecute = canExecute; }

        public Command(Action execute, Func<bool> canExecute = null) : this(o => execute(), canExecute == null ? (Func<object, bool>)null : o => canExecute()) { }

        /// <summary>
        /// Handlers are dropped and never raised here, whereas Xamarin.Forms' Command keeps them
        /// and raises the event from ChangeCanExecute.
        /// </summary>
        public event EventHandler CanExecuteChanged { add { } remove { } }

        public bool CanExecute(object parameter) => _canExecute?.Invoke(parameter) ?? true;

        public void Execute(object parameter) => _execute(parameter);
    }

    public sealed class Command<T> : Command
    {
        /// <summary>
        /// This stub offers no canExecute overload and doesn't check the parameter's type in
        /// CanExecute, both of which Xamarin.Forms' Command&lt;T&gt; does.
        /// </summary>
        public Command(Action<T> execute) : base(o => execute((T)o)) { }
    }

    public static class DependencyService
    {
        static readonly Dictionary<Type, Lazy<object>> _services = new Dictionary<Type, Lazy<object>>();

        public static void Register<T>() where T : class => _services[typeof(T)] = new Lazy<object>(() => Activator.CreateInstance<T>());

        /// <summary>
        /// Only types passed to Register are found. Xamarin.Forms also finds classes named by the
        /// Dependency assembly attribute.
        /// </summary>
        public static T Get<T>() where T : class => _services.TryGetValue(typeof(T), out var service) ? (T)service.Value : null;

        internal static void Clear() => _services.Clear();
    }

    public class Easing
    {
        readonly Func<double, double> _easing;
        public Easing(Func<double, double> easingFunc) { _easing = easingFunc; }
        public double Ease(double v) => _easing(v);

        public static readonly Easing Linear = new Easing(x => x);
        public static readonly Easing SinIn = new Easing(x => 1 - Math.Cos(x * Math.PI / 2));
        public static readonly Easing SinOut = new Easing(x => Math.Sin(x * Math.PI / 2));
    }

    public static class ViewExtensions
    {
        public static Task<bool> TranslateTo(this VisualElement view, double x, double y, uint length = 250, Easing easing = null)
        {
            double x0 = view.TranslationX, y0 = view.TranslationY;
            return Animate(t => { view.TranslationX = x0 + (x - x0) * t; view.TranslationY = y0 + (y - y0) * t; }, length, easing);
        }

        public static Task<bool> ScaleTo(this VisualElement view, double scale, uint length = 250, Easing easing = null)
        {
            var from = view.Scale;
            return Animate(t => view.Scale = from + (scale - from) * t, length, easing);
        }

        public static Task<bool> FadeTo(this VisualElement view, double opacity, uint length = 250, Easing easing = null)
        {
            var from = view.Opacity;
            return Animate(t => view.Opacity = from + (opacity - from) * t, length, easing);
        }

        // Moves the value frame by frame and completes after its length; a length of 0 sets it at once.
        static async Task<bool> Animate(Action<double> step, uint length, Easing easing)
        {
            var clock = Stopwatch.StartNew();
            while (clock.ElapsedMilliseconds < length)
            {
                step((easing ?? Easing.Linear).Ease(clock.ElapsedMilliseconds / (double)length));
                await Task.Delay(16);
            }
            step(1);
            return false;
        }
    }

    // The phone's one main thread: what the app awaits comes back to it, as on a phone.
    public sealed class MainLoop : SynchronizationContext
    {
        readonly BlockingCollection<(SendOrPostCallback, object)> _queue = new BlockingCollection<(SendOrPostCallback, object)>();

        public override void Post(SendOrPostCallback d, object state)
        {
            try { _queue.Add((d, state)); }
            catch (InvalidOperationException) { } // the loop has ended
        }

        public static void Run(Func<Task> main)
        {
            var loop = new MainLoop();
            var previous = Current;
            SetSynchronizationContext(loop);
            try
            {
                var task = main();
                task.ContinueWith(_ => loop._queue.CompleteAdding(), TaskScheduler.Default);
                foreach (var (callback, state) in loop._queue.GetConsumingEnumerable()) callback(state);
                task.GetAwaiter().GetResult();
            }
            finally { SetSynchronizationContext(previous); }
        }
    }
}

namespace Xamarin.Forms.Xaml
{
    public enum XamlCompilationOptions { Skip = 1, Compile = 2 }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Assembly | AttributeTargets.Module)]
    public sealed class XamlCompilationAttribute : Attribute
    {
        public XamlCompilationAttribute(XamlCompilationOptions xamlCompilationOptions) { XamlCompilationOptions = xamlCompilationOptions; }
        public XamlCompilationOptions XamlCompilationOptions { get; set; }
    }
}

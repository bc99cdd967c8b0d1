// Stand-in for Xamarin.Forms, written for this app: bindable properties, binding context and bindings.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;
using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("Phone")]

namespace Xamarin.Forms
{
    public enum BindingMode { Default, TwoWay, OneWay, OneWayToSource, OneTime }

    public delegate void BindingPropertyChangedDelegate(BindableObject bindable, object oldValue, object newValue);

    public interface IValueConverter
    {
        object Convert(object value, Type targetType, object parameter, CultureInfo culture);
        object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture);
    }

    public sealed class BindableProperty
    {
        public string PropertyName { get; private set; }
        public Type ReturnType { get; private set; }
        public object DefaultValue { get; private set; }
        public BindingMode DefaultBindingMode { get; private set; }
        internal BindingPropertyChangedDelegate Changed;

        /// <summary>
        /// This stub ignores declaringType and accepts a default value of the wrong type, whereas
        /// Xamarin.Forms rejects such a value with an ArgumentException.
        /// </summary>
        public static BindableProperty Create(string propertyName, Type returnType, Type declaringType, object defaultValue = null,
            BindingMode defaultBindingMode = BindingMode.OneWay, BindingPropertyChangedDelegate propertyChanged = null) => new BindableProperty
        {
            PropertyName = propertyName,
            ReturnType = returnType,
            DefaultValue = defaultValue ?? (returnType.IsValueType ? Activator.CreateInstance(returnType) : null),
            DefaultBindingMode = defaultBindingMode,
            Changed = propertyChanged
        };

        public static BindableProperty CreateAttached(string propertyName, Type returnType, Type declaringType, object defaultValue = null,
            BindingMode defaultBindingMode = BindingMode.OneWay, BindingPropertyChangedDelegate propertyChanged = null)
            => Create(propertyName, returnType, declaringType, defaultValue, defaultBindingMode, propertyChanged);

        // Text from XAML, and bound values, to the type a property holds.
        internal static object ConvertTo(object value, Type type)
        {
            if (value == null) return type.IsValueType ? Activator.CreateInstance(type) : null;
            if (type.IsInstanceOfType(value)) return value;
            type = Nullable.GetUnderlyingType(type) ?? type;
            if (value is string text && type.IsEnum) return Enum.Parse(type, text, true);
            if (value is string name && type == typeof(Color))
                return name.StartsWith("#") ? Color.FromHex(name) : typeof(Color).GetField(name)?.GetValue(null) ?? throw new FormatException("Unknown color " + name);
            if (type == typeof(string)) return System.Convert.ToString(value, CultureInfo.InvariantCulture);
            var implicitOperator = type.GetMethod("op_Implicit", new[] { value.GetType() });
            if (implicitOperator != null) return implicitOperator.Invoke(null, new[] { value });
            return System.Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }
    }

    public abstract class BindableObject : INotifyPropertyChanged
    {
        public static readonly BindableProperty BindingContextProperty = BindableProperty.Create(nameof(BindingContext), typeof(object), typeof(BindableObject),
            propertyChanged: (bindable, oldValue, newValue) => bindable.OnBindingContextChanged());

        readonly Dictionary<BindableProperty, object> _values = new Dictionary<BindableProperty, object>();
        readonly Dictionary<BindableProperty, BindingExpression> _bindings = new Dictionary<BindableProperty, BindingExpression>();
        bool _ownBindingContext;

        public event PropertyChangedEventHandler PropertyChanged;

        public object BindingContext
        {
            get => GetValue(BindingContextProperty);
            set => SetValue(BindingContextProperty, value);
        }

        public object GetValue(BindableProperty property) => _values.TryGetValue(property, out var value) ? value : property.DefaultValue;

        public void SetValue(BindableProperty property, object value)
        {
            _ownBindingContext |= property == BindingContextProperty;
            SetValueCore(property, value, null);
        }

        internal void SetValueCore(BindableProperty property, object value, BindingExpression from)
        {
            var oldValue = GetValue(property);
            if (Equals(oldValue, value)) return;
            _values[property] = value;
            OnPropertyChanged(property.PropertyName);
            property.Changed?.Invoke(this, oldValue, value);
            if (_bindings.TryGetValue(property, out var binding) && binding != from) binding.WriteBack(value);
        }

        public void SetBinding(BindableProperty targetProperty, BindingBase binding)
        {
            // Any BindingBase other than Binding throws InvalidCastException here, while
            // Xamarin.Forms also accepts its other binding kinds.
            var expression = new BindingExpression(this, targetProperty, (Binding)binding);
            _bindings[targetProperty] = expression;
            expression.Apply();
        }

        internal void InheritBindingContext(object context)
        {
            if (!_ownBindingContext) SetValueCore(BindingContextProperty, context, null);
        }

        /// <summary>
        /// Only bindings are reapplied here. Xamarin.Forms also raises BindingContextChanged from
        /// this method, an event this stub doesn't have.
        /// </summary>
        protected virtual void OnBindingContextChanged()
        {
            foreach (var binding in new List<BindingExpression>(_bindings.Values))
                if (binding.Binding.Source == null) binding.Apply();
        }

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
            => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    public abstract class BindingBase
    {
        public BindingMode Mode { get; set; }
        public string StringFormat { get; set; }
    }

    public sealed class Binding : BindingBase
    {
        public Binding() { }

        public Binding(string path, BindingMode mode = BindingMode.Default, IValueConverter converter = null, object converterParameter = null,
            string stringFormat = null, object source = null)
        {
            Path = path; Mode = mode; Converter = converter; ConverterParameter = converterParameter; StringFormat = stringFormat; Source = source;
        }

        public string Path { get; set; }
        public IValueConverter Converter { get; set; }
        public object ConverterParameter { get; set; }
        public object Source { get; set; }
    }

    // Follows a binding's dotted path from its source, and applies it again whenever a step of the path changes.
    sealed class BindingExpression
    {
        readonly BindableObject _target;
        readonly BindableProperty _property;
        readonly List<(INotifyPropertyChanged, PropertyChangedEventHandler)> _watched = new List<(INotifyPropertyChanged, PropertyChangedEventHandler)>();
        object _leaf;
        PropertyInfo _leafProperty;
        internal readonly Binding Binding;

        internal BindingExpression(BindableObject target, BindableProperty property, Binding binding)
        {
            _target = target; _property = property; Binding = binding;
        }

        /// <summary>
        /// Mode is read only by WriteBack. OneWay, OneTime and OneWayToSource all read from the
        /// source and reapply on changes here, whereas in Xamarin.Forms OneTime reads once and
        /// OneWayToSource never reads.
        /// </summary>
        BindingMode Mode => Binding.Mode == BindingMode.Default ? _property.DefaultBindingMode : Binding.Mode;

        internal void Apply()
        {
            foreach (var (source, handler) in _watched) source.PropertyChanged -= handler;
            _watched.Clear();
            _leafProperty = null;
            var value = Binding.Source ?? _target.BindingContext;
            if (value == null) return;
            // Paths split on dots only. An indexer step such as Items[0], which Xamarin.Forms
            // accepts, finds no property here and gives the default value.
            var steps = string.IsNullOrEmpty(Binding.Path) || Binding.Path == "." ? new string[0] : Binding.Path.Split('.');
            for (var i = 0; i < steps.Length && value != null; i++)
            {
                var step = steps[i];
                if (value is INotifyPropertyChanged notifier)
                {
                    PropertyChangedEventHandler handler = (s, e) => { if (string.IsNullOrEmpty(e.PropertyName) || e.PropertyName == step) Apply(); };
                    notifier.PropertyChanged += handler;
                    _watched.Add((notifier, handler));
                }
                var property = value.GetType().GetProperty(step);
                if (i == steps.Length - 1) { _leaf = value; _leafProperty = property; }
                value = property?.GetValue(value);
            }
            if (Binding.Converter != null)
                value = Binding.Converter.Convert(value, _property.ReturnType, Binding.ConverterParameter, CultureInfo.CurrentUICulture);
            if (Binding.StringFormat != null && value != null)
                value = string.Format(Binding.StringFormat, value);
            _target.SetValueCore(_property, value == null ? _property.DefaultValue : BindableProperty.ConvertTo(value, _property.ReturnType), this);
        }

        internal void WriteBack(object value)
        {
            // Only TwoWay writes back here; Xamarin.Forms also writes to the source under
            // OneWayToSource.
            if (Mode != BindingMode.TwoWay || _leafProperty?.GetSetMethod() == null) return;
            if (Binding.Converter != null)
                value = Binding.Converter.ConvertBack(value, _leafProperty.PropertyType, Binding.ConverterParameter, CultureInfo.CurrentUICulture);
            _leafProperty.SetValue(_leaf, BindableProperty.ConvertTo(value, _leafProperty.PropertyType));
        }
    }
}

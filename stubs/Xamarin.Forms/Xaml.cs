// Stand-in for Xamarin.Forms' XAML loader, written for this app: builds the tree of an embedded .xaml onto its root.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;

namespace Xamarin.Forms.Xaml
{
    public class XamlParseException : Exception
    {
        public XamlParseException(string message) : base(message) { }
    }

    public static class Extensions
    {
        public static TXaml LoadFromXaml<TXaml>(this TXaml view, Type callingType)
        {
            var assembly = callingType.Assembly;
            foreach (var resource in assembly.GetManifestResourceNames().Where(n => n.EndsWith(".xaml")))
            {
                using var reader = new StreamReader(assembly.GetManifestResourceStream(resource));
                var root = XDocument.Parse(reader.ReadToEnd()).Root;
                if ((string)root.Attribute(XamlLoader.X + "Class") != callingType.FullName) continue;
                if (view is Element element) element.NameScope = new Dictionary<string, object>();
                new XamlLoader(root, view, null).Fill(view, root);
                return view;
            }
            throw new XamlParseException("No XAML resource for " + callingType.FullName);
        }
    }

    sealed class XamlLoader
    {
        internal static readonly XNamespace X = "http://schemas.microsoft.com/winfx/2009/xaml";
        static readonly XNamespace Forms = "http://xamarin.com/schemas/2014/forms";
        static readonly XNamespace Markup = "http://schemas.openxmlformats.org/markup-compatibility/2006";

        readonly XElement _document;
        readonly object _root;
        readonly Element _templatedParent;
        readonly Dictionary<string, object> _names;
        readonly List<object> _ancestors = new List<object>();
        readonly HashSet<XNamespace> _ignorable;

        internal XamlLoader(XElement document, object root, Element templatedParent)
        {
            _document = document;
            _root = root;
            _templatedParent = templatedParent;
            _names = (root as Element)?.NameScope ?? new Dictionary<string, object>();
            _ignorable = new HashSet<XNamespace>(((string)document.Attribute(Markup + "Ignorable") ?? "")
                .Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).Select(document.GetNamespaceOfPrefix));
        }

        object Create(XElement element)
        {
            var type = TypeOf(element.Name);
            if (!element.HasElements && !string.IsNullOrWhiteSpace(element.Value))
                return BindableProperty.ConvertTo(element.Value.Trim(), type);
            if (type == typeof(ControlTemplate))
            {
                var content = element.Elements().Single();
                return new ControlTemplate(parent => (View)new XamlLoader(_document, _root, parent).Create(content));
            }
            var instance = Activator.CreateInstance(type);
            Fill(instance, element);
            return instance;
        }

        internal void Fill(object instance, XElement element)
        {
            _ancestors.Add(instance);
            var name = (string)element.Attribute(X + "Name");
            if (name != null) _names[name] = instance;
            foreach (var attribute in element.Attributes()) SetAttribute(instance, attribute);
            foreach (var child in element.Elements())
            {
                var dot = child.Name.LocalName.IndexOf('.');
                if (dot > 0)
                    foreach (var value in child.Elements().Select(Create).ToList()) SetMember(instance, child.Name.LocalName.Substring(dot + 1), value);
                else
                    AddContent(instance, child);
            }
            _ancestors.RemoveAt(_ancestors.Count - 1);
        }

        void AddContent(object instance, XElement child)
        {
            if (instance is ResourceDictionary resources)
            {
                var value = Create(child);
                var key = (string)child.Attribute(X + "Key");
                if (key != null) resources[key] = value;
                else if (value is Style style) resources.Add(style);
                else throw new XamlParseException("A resource needs an x:Key: " + child.Name.LocalName);
                return;
            }
            var content = instance.GetType().GetCustomAttribute<ContentPropertyAttribute>(true)?.Name;
            if (content != null) SetMember(instance, content, Create(child));
            else if (instance is IList list) list.Add(Create(child));
            else throw new XamlParseException(instance.GetType().Name + " has no content property for " + child.Name.LocalName);
        }

        // A collection property takes the value as an item; any other property is set to it.
        void SetMember(object instance, string name, object value)
        {
            var property = instance.GetType().GetProperty(name);
            if (property != null && property.PropertyType != typeof(string) && typeof(IEnumerable).IsAssignableFrom(property.PropertyType)
                && property.GetValue(instance) is IList list && !(value is IEnumerable))
                list.Add(value);
            else
                SetProperty(instance, name, value);
        }

        void SetAttribute(object instance, XAttribute attribute)
        {
            var ns = attribute.Name.Namespace;
            if (attribute.IsNamespaceDeclaration || ns == Markup || _ignorable.Contains(ns)) return;
            var local = attribute.Name.LocalName;
            if (ns == X)
            {
                // Only x:Class, x:Name and x:Key are accepted. x:DataType and x:FieldModifier
                // throw in this stub, although Xamarin.Forms accepts them.
                if (local == "Class" || local == "Name" || local == "Key") return;
                throw new XamlParseException("Unknown attribute x:" + local);
            }
            var value = attribute.Value.StartsWith("{") ? MarkupExtension(attribute.Value) : attribute.Value;
            var dot = local.IndexOf('.');
            if (dot < 0) { SetProperty(instance, local, value); return; }
            var owner = TypeOf(ns == XNamespace.None ? Forms + local.Substring(0, dot) : ns + local.Substring(0, dot));
            var property = local.Substring(dot + 1);
            if (!(owner.GetField(property + "Property")?.GetValue(null) is BindableProperty attached))
                throw new XamlParseException("No attached property " + local);
            Assign((BindableObject)instance, attached, value);
        }

        void SetProperty(object instance, string name, object value)
        {
            var type = instance.GetType();
            if (instance is BindableObject bindable
                && type.GetField(name + "Property", BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy)?.GetValue(null) is BindableProperty property)
            {
                Assign(bindable, property, value);
                return;
            }
            var clr = type.GetProperty(name);
            if (clr != null && !(value is Binding))
            {
                clr.SetValue(instance, BindableProperty.ConvertTo(value, clr.PropertyType));
                return;
            }
            var handler = type.GetEvent(name);
            if (handler != null && value is string method)
            {
                var target = _root.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                    ?? throw new XamlParseException("No method " + method + " on " + _root.GetType().Name + " for " + name);
                handler.AddEventHandler(instance, Delegate.CreateDelegate(handler.EventHandlerType, _root, target));
                return;
            }
            throw new XamlParseException("No property, bindable property, or event found for '" + name + "' on " + type.Name);
        }

        static void Assign(BindableObject instance, BindableProperty property, object value)
        {
            if (value is Binding binding) instance.SetBinding(property, binding);
            else instance.SetValue(property, BindableProperty.ConvertTo(value, property.ReturnType));
        }

        Type TypeOf(XName name)
        {
            var ns = name.NamespaceName;
            string clr;
            // Only the Forms namespace and clr-namespace URIs resolve. A property element in the
            // x: namespace, such as x:Arguments, throws "Unknown XML namespace" in this stub,
            // although Xamarin.Forms accepts it.
            if (name.Namespace == Forms) clr = "Xamarin.Forms";
            else if (ns.StartsWith("clr-namespace:")) clr = ns.Substring(14).Split(';')[0];
            else throw new XamlParseException("Unknown XML namespace " + ns);
            var full = clr + "." + name.LocalName;
            return _root.GetType().Assembly.GetType(full) ?? typeof(Element).Assembly.GetType(full)
                ?? throw new XamlParseException("Type " + name.LocalName + " not found in " + ns);
        }

        // {Name positional, Key=Value, ...}, with nested extensions and 'quoted' values.
        object MarkupExtension(string text)
        {
            var body = text.Substring(1, text.Length - 2).Trim();
            var space = body.IndexOf(' ');
            var kind = space < 0 ? body : body.Substring(0, space);
            var positional = new List<string>();
            var named = new Dictionary<string, object>();
            foreach (var part in space < 0 ? new List<string>() : SplitArguments(body.Substring(space + 1)))
            {
                var eq = part.IndexOf('=');
                if (eq < 0) { positional.Add(part.Trim()); continue; }
                var value = part.Substring(eq + 1).Trim();
                named[part.Substring(0, eq).Trim()] = value.StartsWith("{") ? MarkupExtension(value) : value.Trim('\'');
            }
            object Named(string key) => named.TryGetValue(key, out var v) ? v : null;
            double Number(string key) => Convert.ToDouble(Named(key) ?? "0", System.Globalization.CultureInfo.InvariantCulture);
            switch (kind)
            {
                case "StaticResource":
                    return Resource(positional[0]);
                case "x:Reference":
                    return _names.TryGetValue(positional[0], out var found) ? found : throw new XamlParseException("No element named " + positional[0]);
                case "Binding":
                case "TemplateBinding":
                    return new Binding((string)Named("Path") ?? positional.FirstOrDefault(),
                        Named("Mode") is string mode ? (BindingMode)Enum.Parse(typeof(BindingMode), mode) : BindingMode.Default,
                        (IValueConverter)Named("Converter"), Named("ConverterParameter"), (string)Named("StringFormat"),
                        kind == "Binding" ? Named("Source") : _templatedParent ?? throw new XamlParseException("TemplateBinding outside a template"));
                case "ConstraintExpression":
                    return new Constraint { Type = (string)Named("Type"), Factor = Number("Factor"), Constant = Number("Constant") };
                default:
                    throw new XamlParseException("Unknown markup extension " + kind);
            }
        }

        static IEnumerable<string> SplitArguments(string text)
        {
            int depth = 0, start = 0;
            var quoted = false;
            for (var i = 0; i < text.Length; i++)
            {
                var c = text[i];
                if (c == '\'') quoted = !quoted;
                else if (!quoted && c == '{') depth++;
                else if (!quoted && c == '}') depth--;
                else if (!quoted && depth == 0 && c == ',') { yield return text.Substring(start, i - start); start = i + 1; }
            }
            yield return text.Substring(start);
        }

        // The element's own dictionaries outward, then the application's.
        object Resource(string key)
        {
            for (var i = _ancestors.Count - 1; i >= 0; i--)
            {
                var resources = _ancestors[i] as ResourceDictionary ?? (_ancestors[i] as VisualElement)?.Resources;
                if (resources != null && resources.TryGetValue(key, out var value)) return value;
            }
            if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out var global)) return global;
            throw new XamlParseException("StaticResource not found for key " + key);
        }
    }
}

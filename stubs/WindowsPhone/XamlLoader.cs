// Stands in for the Windows Phone platform: Silverlight's XAML parser, as Application.LoadComponent uses it.
// Builds the element tree under the root, fills the root's name scope and wires event attributes to the root's methods.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Windows.Controls;
using System.Xml.Linq;

namespace System.Windows
{
    internal static class XamlLoader
    {
        internal static readonly XNamespace X = "http://schemas.microsoft.com/winfx/2006/xaml";
        static readonly string[] PresentationNamespaces = { "System.Windows.Controls", "System.Windows.Media", "System.Windows" };

        public static void Load(object root, XElement xml)
        {
            var names = root is FrameworkElement element ? element.Names : new Dictionary<string, object>();
            Fill(root, xml, root, names);
        }

        static void Fill(object target, XElement xml, object root, Dictionary<string, object> names)
        {
            Type type = target.GetType();
            foreach (XAttribute attribute in xml.Attributes())
            {
                string name = attribute.Name.LocalName;
                if (attribute.Name == X + "Name")
                {
                    names[attribute.Value] = target;
                    if (target is FrameworkElement element)
                        element.Name = attribute.Value;
                }
                else if (attribute.IsNamespaceDeclaration || attribute.Name.Namespace != XNamespace.None || attribute.Value.StartsWith("{"))
                    continue;
                else if (type.GetEvent(name) is EventInfo ev)
                    ev.AddEventHandler(target, Delegate.CreateDelegate(ev.EventHandlerType, root, attribute.Value));
                else if (name.Contains('.'))
                {
                    string[] parts = name.Split('.');
                    MethodInfo set = TypeOf(XName.Get(parts[0], xml.Name.NamespaceName)).GetMethod("Set" + parts[1]);
                    set.Invoke(null, new[] { target, Convert(attribute.Value, set.GetParameters()[1].ParameterType) });
                }
                else if (type.GetProperty(name) is PropertyInfo property && Convert(attribute.Value, property.PropertyType) is object value)
                    property.SetValue(target, value);
            }
            foreach (XElement child in xml.Elements())
            {
                string name = child.Name.LocalName;
                if (!name.Contains('.'))
                {
                    AddContent(target, Create(child, root, names));
                    continue;
                }
                PropertyInfo property = type.GetProperty(name.Substring(name.IndexOf('.') + 1));
                if (property == null)
                    continue;
                foreach (XElement item in child.Elements())
                {
                    object value = Create(item, root, names);
                    if (property.GetValue(target) is IList list)
                        list.Add(value);
                    else
                        property.SetValue(target, value);
                }
            }
        }

        static object Create(XElement xml, object root, Dictionary<string, object> names)
        {
            object created = Activator.CreateInstance(TypeOf(xml.Name));
            Fill(created, xml, root, names);
            return created;
        }

        static void AddContent(object parent, object child)
        {
            if (parent is Panel panel)
                panel.Children.Add((UIElement)child);
            else if (parent is ItemsControl items)
                items.Items.Add(child);
            else if (parent is ContentControl content)
                content.Content = child;
            else if (parent is UserControl control)
                control.Content = (UIElement)child;
        }

        static Type TypeOf(XName name)
        {
            string ns = name.NamespaceName;
            string[] candidates = ns.StartsWith("clr-namespace:") ? new[] { ns.Substring(14).Split(';')[0] } : PresentationNamespaces;
            foreach (string candidate in candidates)
            {
                Type type = typeof(XamlLoader).Assembly.GetType(candidate + "." + name.LocalName);
                if (type != null)
                    return type;
            }
            throw new InvalidOperationException("Unknown XAML element " + name);
        }

        // Values the stand-in can take from text; others (brushes, fonts) only draw, and are left out.
        static object Convert(string text, Type type)
        {
            if (type.IsEnum)
                return Enum.Parse(type, text);
            // Every GridLength becomes Auto whatever the text, so star and pixel sizes are lost;
            // the platform parses them.
            if (type == typeof(GridLength))
                return GridLength.Auto;
            if (type == typeof(string) || type == typeof(object))
                return text;
            if (type.IsPrimitive)
                return System.Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
            return null;
        }
    }
}

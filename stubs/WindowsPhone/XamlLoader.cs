// Stand-in for the Windows Phone SDK: the XAML loader behind Application.LoadComponent, the frame
// and list templates. It builds the elements that the markup names and fills the component as root.
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Controls;
using System.Xml.Linq;

namespace System.Windows
{
    internal static class XamlLoader
    {
        const string Presentation = "http://schemas.microsoft.com/winfx/2006/xaml/presentation";
        internal static readonly XNamespace Xaml = "http://schemas.microsoft.com/winfx/2006/xaml";

        public static XElement Read(Assembly assembly, string file)
        {
            using (Stream stream = assembly.GetManifestResourceStream(file))
            {
                return stream == null ? null : XDocument.Load(stream).Root;
            }
        }

        /// <summary>
        /// Makes the element's object. Inside a template, item is the bound item and names are
        /// kept out of the root's.
        /// </summary>
        public static object Create(XElement element, object root, object item)
        {
            Type type = Resolve(element.Name);
            if (type == typeof(string))
            {
                return element.Value;
            }
            object target = Activator.CreateInstance(type);
            Fill(target, element, root, item);
            return target;
        }

        public static void Fill(object target, XElement element, object root, object item)
        {
            foreach (XAttribute attribute in element.Attributes())
            {
                string name = attribute.Name.LocalName;
                string value = attribute.Value;
                if (attribute.Name == Xaml + "Name")
                {
                    ((FrameworkElement)target).Name = value;
                    if (item == null && root is FrameworkElement)
                    {
                        ((FrameworkElement)root).RegisterName(value, target);
                    }
                    continue;
                }
                // Attached properties such as Grid.Row, and attributes in any other namespace, are
                // skipped here, where Silverlight's parser would apply them.
                if (attribute.IsNamespaceDeclaration || attribute.Name.Namespace != XNamespace.None || name.Contains("."))
                {
                    continue;
                }
                // A binding is read once from the item's property and set as text, formatted by
                // StringFormat when one is given. Unlike a Silverlight binding, it does not follow
                // later changes to the item.
                if (value.StartsWith("{Binding") && item != null)
                {
                    string[] binding = value.Trim('{', '}').Substring("Binding".Length).Split(',').Select(part => part.Trim()).ToArray();
                    object bound = item.GetType().GetProperty(binding[0].Replace("Path=", "")).GetValue(item);
                    string format = binding.Skip(1).FirstOrDefault(part => part.StartsWith("StringFormat="));
                    value = format == null ? Convert.ToString(bound) : string.Format("{0:" + format.Substring("StringFormat=".Length) + "}", bound);
                }
                else if (value.StartsWith("{"))
                {
                    // Other markup extensions, such as StaticResource, are dropped and the
                    // property keeps its default, where Silverlight would resolve them.
                    continue;
                }
                EventInfo ev = target.GetType().GetEvent(name);
                if (ev != null)
                {
                    MethodInfo handler = root.GetType().GetMethod(value, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                    ev.AddEventHandler(target, Delegate.CreateDelegate(ev.EventHandlerType, root, handler));
                    continue;
                }
                PropertyInfo property = target.GetType().GetProperty(name);
                if (property != null && property.CanWrite)
                {
                    Set(target, property, value);
                }
            }

            foreach (XElement child in element.Elements())
            {
                string name = child.Name.LocalName;
                if (!name.Contains("."))
                {
                    AddChild(target, Create(child, root, item));
                    continue;
                }
                PropertyInfo property = target.GetType().GetProperty(name.Substring(name.IndexOf('.') + 1));
                if (property == null)
                {
                    continue;
                }
                if (property.PropertyType == typeof(DataTemplate))
                {
                    property.SetValue(target, new DataTemplate { Content = child.Elements().First().Elements().First(), Owner = root });
                }
                else
                {
                    foreach (XElement value in child.Elements())
                    {
                        ((IList)property.GetValue(target)).Add(Create(value, root, item));
                    }
                }
            }
        }

        static void AddChild(object parent, object child)
        {
            foreach (string name in new[] { "Children", "Items" })
            {
                PropertyInfo collection = parent.GetType().GetProperty(name);
                if (collection != null && collection.GetValue(parent) is IList)
                {
                    ((IList)collection.GetValue(parent)).Add(child);
                    return;
                }
            }
            parent.GetType().GetProperty("Content").SetValue(parent, child);
        }

        static Type Resolve(XName name)
        {
            string[] namespaces = name.NamespaceName == Presentation
                ? new[] { "System.Windows.Controls", "System.Windows" }
                : new[] { name.NamespaceName.Substring("clr-namespace:".Length).Split(';')[0] };
            foreach (string ns in namespaces)
            {
                Type type = typeof(XamlLoader).Assembly.GetType(ns + "." + name.LocalName) ?? Type.GetType(ns + "." + name.LocalName);
                if (type != null)
                {
                    return type;
                }
            }
            throw new InvalidOperationException("Unknown XAML element " + name);
        }

        static void Set(object target, PropertyInfo property, string value)
        {
            Type type = Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType;
            object converted = null;
            bool flag;
            double number;
            // Only string, object, enum, bool and double values are set. A property of any other
            // type, or a value that does not parse, is left as it was, where Silverlight's parser
            // converts more types and throws on a bad value.
            if (type == typeof(string) || type == typeof(object))
            {
                converted = value;
            }
            else if (type.IsEnum && Enum.IsDefined(type, value))
            {
                converted = Enum.Parse(type, value);
            }
            else if (type == typeof(bool) && bool.TryParse(value, out flag))
            {
                converted = flag;
            }
            else if (type == typeof(double) && double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out number))
            {
                converted = number;
            }
            if (converted != null)
            {
                property.SetValue(target, converted);
            }
        }
    }
}

// Stand-in for the Windows Phone 8 host: Silverlight's Application and its XAML loading.
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Xml.Linq;

namespace System.Windows
{
    public class Application
    {
        internal static readonly XNamespace Presentation = "http://schemas.microsoft.com/winfx/2006/xaml/presentation";
        internal static readonly XNamespace X = "http://schemas.microsoft.com/winfx/2006/xaml";

        public Application()
        {
            Current = this;
            Host = new SilverlightHost();
            ApplicationLifetimeObjects = new List<object>();
        }

        public static Application Current { get; private set; }
        public SilverlightHost Host { get; private set; }
        public UIElement RootVisual { get; set; }
        public IList ApplicationLifetimeObjects { get; private set; }
        /// <summary>
        /// This event is never raised in this stub, while Silverlight raises it for exceptions the
        /// app does not handle.
        /// </summary>
        public event EventHandler<ApplicationUnhandledExceptionEventArgs> UnhandledException;

        public static void LoadComponent(object component, Uri resourceLocator)
        {
            string[] parts = resourceLocator.OriginalString.TrimStart('/').Split(new[] { ";component/" }, StringSplitOptions.None);
            Fill(component, ReadXaml(Assembly.Load(parts[0]), parts[1]), component);
        }

        internal static XElement ReadXaml(Assembly assembly, string path)
        {
            using (Stream stream = assembly.GetManifestResourceStream(path))
            {
                return stream == null ? null : XElement.Load(stream);
            }
        }

        private static void Fill(object target, XElement element, object component)
        {
            foreach (XAttribute attribute in element.Attributes())
            {
                Set(target, attribute, component);
            }
            foreach (XElement child in element.Elements())
            {
                string[] member = child.Name.LocalName.Split('.');
                // Unlike the XAML parser, which builds a real data template, this stub keeps only
                // the path from the first {Binding} under the template and stores it as
                // DisplayMemberPath.
                if (member.Length == 2 && member[1] == "ItemTemplate")
                {
                    string binding = child.Descendants().Attributes().First(a => a.Value.StartsWith("{Binding")).Value;
                    ((ItemsControl)target).DisplayMemberPath = binding.Substring(8).Trim(' ', '}').Replace("Path=", "");
                }
                else if (member.Length == 2)
                {
                    PropertyInfo property = target.GetType().GetProperty(member[1]);
                    foreach (XElement item in property == null ? Enumerable.Empty<XElement>() : child.Elements())
                    {
                        ((IList)property.GetValue(target)).Add(Create(item, component));
                    }
                }
                else if (target is Panel)
                {
                    ((Panel)target).Children.Add((UIElement)Create(child, component));
                }
                else
                {
                    target.GetType().GetProperty("Content").SetValue(target, Create(child, component));
                }
            }
        }

        private static object Create(XElement element, object component)
        {
            string space = element.Name.Namespace == Presentation ? "System.Windows.Controls" : element.Name.NamespaceName.Substring(14).Split(';')[0];
            object created = Activator.CreateInstance(typeof(Application).Assembly.GetType(space + "." + element.Name.LocalName, true));
            Fill(created, element, component);
            return created;
        }

        private static void Set(object target, XAttribute attribute, object component)
        {
            if (attribute.Name == X + "Name")
            {
                ((FrameworkElement)target).Name = attribute.Value;
                ((FrameworkElement)component).names[attribute.Value] = target;
                return;
            }
            if (attribute.IsNamespaceDeclaration || attribute.Name.Namespace != XNamespace.None)
                return;
            // Silverlight's XAML parser fails on an attribute that matches no event or property,
            // whereas this stub skips it without error.
            EventInfo handler = target.GetType().GetEvent(attribute.Name.LocalName);
            PropertyInfo property = target.GetType().GetProperty(attribute.Name.LocalName);
            if (handler != null)
            {
                handler.AddEventHandler(target, Delegate.CreateDelegate(handler.EventHandlerType, component, attribute.Value));
            }
            else if (property != null)
            {
                Type type = property.PropertyType;
                property.SetValue(target, type.IsEnum ? Enum.Parse(type, attribute.Value) : Convert.ChangeType(attribute.Value, type));
            }
        }
    }

    public class ApplicationUnhandledExceptionEventArgs : EventArgs
    {
    }
}

namespace System.Windows.Interop
{
    public class SilverlightHost
    {
        public SilverlightHost()
        {
            Settings = new Settings();
        }

        public Settings Settings { get; private set; }
    }

    public class Settings
    {
        public bool EnableFrameRateCounter { get; set; }
    }
}

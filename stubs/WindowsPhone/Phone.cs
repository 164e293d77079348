// Stand-in for the Windows Phone 8 host: Microsoft.Phone's frame, the toolkit's ListPicker, the shell and navigation.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Navigation;
using System.Xml.Linq;

namespace Microsoft.Phone.Controls
{
    public class PhoneApplicationPage : Page
    {
    }

    public class PhoneApplicationFrame : ContentControl
    {
        public event NavigatedEventHandler Navigated;
        public event NavigationFailedEventHandler NavigationFailed;

        /// <summary>
        /// Unlike the real frame, navigation here completes synchronously before returning, and no
        /// back stack is kept.
        /// </summary>
        public bool Navigate(Uri source)
        {
            string[] parts = source.OriginalString.TrimStart('/').Split(new[] { '?' }, 2);
            Assembly assembly = Application.Current.GetType().Assembly;
            XElement xaml = Application.ReadXaml(assembly, parts[0]);
            if (xaml == null)
            {
                if (NavigationFailed != null)
                    NavigationFailed(this, new NavigationFailedEventArgs());
                return false;
            }
            var page = (Page)Activator.CreateInstance(assembly.GetType(xaml.Attribute(Application.X + "Class").Value, true));
            page.NavigationService = new NavigationService(this);
            page.NavigationContext = new NavigationContext(parts.Length < 2 ? new Dictionary<string, string>() : parts[1].Split('&')
                .Select(pair => pair.Split(new[] { '=' }, 2))
                .ToDictionary(pair => pair[0], pair => Uri.UnescapeDataString(pair.Length < 2 ? "" : pair[1])));
            if (Navigated != null)
                Navigated(this, new NavigationEventArgs());
            Content = page;
            page.OnLoaded();
            return true;
        }
    }

    public class ListPicker : ItemsControl
    {
        private int selectedIndex = -1;

        public event SelectionChangedEventHandler SelectionChanged;

        public int SelectedIndex
        {
            get { return selectedIndex; }
            set
            {
                // The real ListPicker raises SelectionChanged only when the index changes; this
                // stub raises it on every set, even with the same value.
                selectedIndex = value;
                if (SelectionChanged != null)
                    SelectionChanged(this, new SelectionChangedEventArgs(new[] { ItemsSource.Cast<object>().ElementAt(value) }));
            }
        }

        protected override void OnItemsChanged()
        {
            if (selectedIndex < 0 && ItemsSource.Cast<object>().Any())
                SelectedIndex = 0;
        }
    }
}

namespace Microsoft.Phone.Shell
{
    public static class SystemTray
    {
        private static readonly ConditionalWeakTable<DependencyObject, ProgressIndicator> indicators = new ConditionalWeakTable<DependencyObject, ProgressIndicator>();

        public static bool IsVisible { get; set; }

        /// <summary>
        /// The real attached property applies to the given page; this stub ignores the element and
        /// sets one global flag.
        /// </summary>
        public static void SetIsVisible(DependencyObject element, bool isVisible)
        {
            IsVisible = isVisible;
        }

        /// <summary>
        /// This setter and SetForegroundColor below do nothing in this stub.
        /// </summary>
        public static void SetOpacity(DependencyObject element, double opacity)
        {
        }

        public static void SetForegroundColor(DependencyObject element, Color color)
        {
        }

        public static void SetProgressIndicator(DependencyObject element, ProgressIndicator progressIndicator)
        {
            indicators.AddOrUpdate(element, progressIndicator);
        }

        public static ProgressIndicator GetProgressIndicator(DependencyObject element)
        {
            ProgressIndicator progressIndicator;
            indicators.TryGetValue(element, out progressIndicator);
            return progressIndicator;
        }
    }

    public class ProgressIndicator
    {
        public bool IsVisible { get; set; }
        public bool IsIndeterminate { get; set; }
        public string Text { get; set; }
    }

    public enum IdleDetectionMode
    {
        Enabled,
        Disabled
    }

    public class PhoneApplicationService
    {
        public PhoneApplicationService()
        {
            Current = this;
        }

        public static PhoneApplicationService Current { get; private set; }
        public IdleDetectionMode UserIdleDetectionMode { get; set; }
        public event EventHandler<LaunchingEventArgs> Launching;
        public event EventHandler<ClosingEventArgs> Closing;
        public event EventHandler<ActivatedEventArgs> Activated;
        public event EventHandler<DeactivatedEventArgs> Deactivated;

        public void RaiseLaunching()
        {
            if (Launching != null)
                Launching(this, new LaunchingEventArgs());
        }

        public void RaiseClosing()
        {
            if (Closing != null)
                Closing(this, new ClosingEventArgs());
        }
    }

    public class LaunchingEventArgs : EventArgs
    {
    }

    public class ClosingEventArgs : EventArgs
    {
    }

    public class ActivatedEventArgs : EventArgs
    {
    }

    public class DeactivatedEventArgs : EventArgs
    {
    }
}

namespace System.Windows.Navigation
{
    public class NavigationService
    {
        private readonly Microsoft.Phone.Controls.PhoneApplicationFrame frame;

        internal NavigationService(Microsoft.Phone.Controls.PhoneApplicationFrame frame)
        {
            this.frame = frame;
        }

        public bool Navigate(Uri source)
        {
            return frame.Navigate(source);
        }
    }

    public class NavigationContext
    {
        internal NavigationContext(IDictionary<string, string> queryString)
        {
            QueryString = queryString;
        }

        public IDictionary<string, string> QueryString { get; private set; }
    }

    public class NavigationEventArgs : EventArgs
    {
    }

    public class NavigationFailedEventArgs : EventArgs
    {
    }

    public delegate void NavigatedEventHandler(object sender, NavigationEventArgs e);

    public delegate void NavigationFailedEventHandler(object sender, NavigationFailedEventArgs e);
}

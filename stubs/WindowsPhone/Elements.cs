// Stand-in for the Windows Phone 8 host: Silverlight's elements, events, message box and dispatcher.
using System.Collections.Generic;
using System.Windows.Threading;

namespace System.Windows
{
    public class DependencyObject
    {
        private static readonly Dispatcher dispatcher = new Dispatcher();

        public Dispatcher Dispatcher
        {
            get { return dispatcher; }
        }
    }

    public class UIElement : DependencyObject
    {
        public Visibility Visibility { get; set; }
    }

    public class FrameworkElement : UIElement
    {
        internal readonly Dictionary<string, object> names = new Dictionary<string, object>();

        public string Name { get; set; }
        public event RoutedEventHandler Loaded;

        public object FindName(string name)
        {
            object element;
            names.TryGetValue(name, out element);
            return element;
        }

        internal void OnLoaded()
        {
            if (Loaded != null)
                Loaded(this, new RoutedEventArgs());
        }
    }

    public class RoutedEventArgs : EventArgs
    {
    }

    public delegate void RoutedEventHandler(object sender, RoutedEventArgs e);

    public enum Visibility
    {
        Visible,
        Collapsed
    }

    public enum MessageBoxResult
    {
        OK
    }

    public static class MessageBox
    {
        /// <summary>
        /// Writes the text to the console and returns OK at once instead of showing a dialog.
        /// </summary>
        public static MessageBoxResult Show(string messageBoxText)
        {
            Console.WriteLine("MessageBox: " + messageBoxText);
            return MessageBoxResult.OK;
        }
    }
}

namespace System.Windows.Threading
{
    public class Dispatcher
    {
        /// <summary>
        /// Runs the action at once on the calling thread, unlike Silverlight, which queues it for
        /// the UI thread.
        /// </summary>
        public void BeginInvoke(Action a)
        {
            a();
        }
    }
}

namespace System.Windows.Media
{
    public struct Color
    {
    }

    public static class Colors
    {
        public static Color White
        {
            get { return new Color(); }
        }
    }
}

namespace System.Windows.Media.Animation
{
    public class Storyboard
    {
    }
}

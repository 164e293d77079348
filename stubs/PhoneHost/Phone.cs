// Stand-in for the phone: starts the app, passes on typing, picks and taps, and runs its UI thread.
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Linq;
using ChinaZuocheApp;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;

namespace PhoneHost
{
    public class Phone : SynchronizationContext
    {
        private readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
        private int pending;

        public App App { get; private set; }

        public PhoneApplicationPage Page
        {
            get { return (PhoneApplicationPage)App.RootFrame.Content; }
        }

        /// <summary>
        /// Unlike the base SynchronizationContext, which hands the callback to the thread pool,
        /// this queues it for Settle to run later on the thread that calls Settle.
        /// </summary>
        public override void Post(SendOrPostCallback d, object state)
        {
            queue.Add(() => d(state));
        }

        public override void OperationStarted()
        {
            // The base class does nothing here; this count keeps Settle waiting while an operation
            // is still open, even if the queue is empty.
            Interlocked.Increment(ref pending);
        }

        public override void OperationCompleted()
        {
            Interlocked.Decrement(ref pending);
        }

        public void Start()
        {
            SetSynchronizationContext(this);
            App = new App();
            PhoneApplicationService.Current.RaiseLaunching();
            XElement manifest = XElement.Load(typeof(App).Assembly.GetManifestResourceStream("Properties/WMAppManifest.xml"));
            App.RootFrame.Navigate(new Uri("/" + manifest.Descendants("DefaultTask").First().Attribute("NavigationPage").Value, UriKind.Relative));
            Settle();
        }

        public void Run(string command)
        {
            string[] words = command.Split(new[] { ' ' }, 2);
            object element = Page.FindName(words[0]);
            if (element is TextBox)
                ((TextBox)element).Text = words.Length > 1 ? words[1] : "";
            else if (element is ListPicker)
                ((ListPicker)element).SelectedIndex = int.Parse(words[1]);
            else if (element is Button)
                ((Button)element).Tap();
            else
                Console.WriteLine("No control " + words[0]);
            Settle();
        }

        public void Close()
        {
            PhoneApplicationService.Current.RaiseClosing();
        }

        public void Settle()
        {
            Print();
            Action action;
            while (Volatile.Read(ref pending) > 0 || queue.Count > 0)
            {
                if (queue.TryTake(out action, 100))
                {
                    action();
                    Print();
                }
            }
        }

        private void Print()
        {
            Console.WriteLine("-- " + Page.GetType().Name);
            Print(Page.Content);
            ProgressIndicator progress = SystemTray.GetProgressIndicator(Page);
            if (progress != null && progress.IsVisible && SystemTray.IsVisible)
                Console.WriteLine("   (" + progress.Text + ")");
        }

        private void Print(UIElement element)
        {
            if (element is Panel)
            {
                foreach (UIElement child in ((Panel)element).Children)
                {
                    Print(child);
                }
                return;
            }
            string line = "   " + ((FrameworkElement)element).Name + ":";
            if (element is TextBox)
                line += " \"" + ((TextBox)element).Text + "\"";
            if (element is TextBlock)
                line += " \"" + ((TextBlock)element).Text + "\"";
            if (element is ItemsControl)
            {
                var items = (ItemsControl)element;
                int picked = element is ListPicker ? ((ListPicker)element).SelectedIndex : -1;
                line += " [" + string.Join(", ", (items.ItemsSource ?? new object[0]).Cast<object>().Select((item, i) =>
                    (i == picked ? "*" : "") + item.GetType().GetProperty(items.DisplayMemberPath).GetValue(item))) + "]";
            }
            if (element is Control && !((Control)element).IsEnabled)
                line += " disabled";
            if (element.Visibility != Visibility.Visible)
                line += " collapsed";
            Console.WriteLine(line);
        }
    }
}

// Stand-in for the Windows Phone 8 host: Silverlight's controls.
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Windows.Navigation;

namespace System.Windows.Controls
{
    public class Panel : FrameworkElement
    {
        public Panel()
        {
            Children = new List<UIElement>();
        }

        public IList<UIElement> Children { get; private set; }
    }

    public class Grid : Panel
    {
    }

    public class StackPanel : Panel
    {
    }

    public class Control : FrameworkElement
    {
        public Control()
        {
            IsEnabled = true;
        }

        public bool IsEnabled { get; set; }
    }

    public class ContentControl : Control
    {
        public object Content { get; set; }
    }

    public class UserControl : Control
    {
        public UIElement Content { get; set; }
    }

    public class Page : UserControl
    {
        public NavigationService NavigationService { get; internal set; }
        public NavigationContext NavigationContext { get; internal set; }
    }

    public class Button : ContentControl
    {
        public event RoutedEventHandler Click;

        /// <summary>
        /// Silverlight has Tap as an event, not a method; here calling Tap raises Click directly,
        /// and only when IsEnabled is true.
        /// </summary>
        public void Tap()
        {
            if (IsEnabled && Click != null)
                Click(this, new RoutedEventArgs());
        }
    }

    public class TextBox : Control
    {
        public TextBox()
        {
            Text = "";
        }

        public string Text { get; set; }
    }

    public class TextBlock : FrameworkElement
    {
        public TextBlock()
        {
            Text = "";
        }

        public string Text { get; set; }
    }

    public class ItemsControl : Control
    {
        private IEnumerable itemsSource;

        public string DisplayMemberPath { get; set; }

        public IEnumerable ItemsSource
        {
            get { return itemsSource; }
            set
            {
                itemsSource = value;
                if (value is INotifyCollectionChanged)
                    ((INotifyCollectionChanged)value).CollectionChanged += (sender, e) => OnItemsChanged();
                OnItemsChanged();
            }
        }

        protected virtual void OnItemsChanged()
        {
        }
    }

    public class ListBox : ItemsControl
    {
    }

    public class SelectionChangedEventArgs : RoutedEventArgs
    {
        public SelectionChangedEventArgs(IList addedItems)
        {
            AddedItems = addedItems;
        }

        public IList AddedItems { get; private set; }
    }

    public delegate void SelectionChangedEventHandler(object sender, SelectionChangedEventArgs e);
}

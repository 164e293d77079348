/*
 * Reads si, di, adr and adrID from the navigation query, shows adr, and has a DeepViewModel fetch
 * two option lists that are bound to listSi and listDi. A tray progress indicator spins and
 * btnSearch stays disabled until the view model's Loaded event re-enables it on the UI thread.
 * Selecting an item in either list replaces Si or Di with that item's value. btnSearch forwards
 * the current Si, Di, Adr and AdrID to the Result page.
 */
using System;
using System.Net.NetworkInformation;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using ChinaZuocheApp.ViewModels;

namespace ChinaZuocheApp
{
    public partial class DeepSearch : PhoneApplicationPage
    {        
        /// <summary>
        /// Counts started fetches. The Loaded handler does its setup only while this is zero, so
        /// coming back to the page does not rebuild the tray or the view model.
        /// </summary>
        private int num = 0;
        private ViewModels.DeepViewModel DeepMV { get; set; }
        private Boolean Load { get; set; }
        public string Si { get; set; }
        public string Di { get; set; }
        public string Adr { get; set; }
        public string AdrID { get; set; }
        ProgressIndicator prog;        
        public DeepSearch()
        {
            this.InitializeComponent();
            Loaded += new RoutedEventHandler(DeepSearch_Loaded);
        }

        private void DeepSearch_Loaded(object sender, RoutedEventArgs e)
        {
            if (num == 0)
            {
                SystemTray.SetIsVisible(this, true);
                SystemTray.SetOpacity(this, 0.5);
                SystemTray.SetForegroundColor(this, Colors.White);
                prog = new ProgressIndicator();
                prog.IsVisible = true;
                prog.IsIndeterminate = true;
                prog.Text = "数据加载中...";
                btnSearch.IsEnabled = false;
                btnSearch.Content = "";
                SystemTray.SetProgressIndicator(this, prog);
                // Indexing QueryString throws when a key is missing, so all four keys must be in
                // the navigation URI.
                Si = NavigationContext.QueryString["si"].ToString();
                Di = NavigationContext.QueryString["di"].ToString();
                Adr = NavigationContext.QueryString["adr"].ToString();
                AdrID = NavigationContext.QueryString["adrID"].ToString();
                tbAdress.Text = Adr;
                Load = true;
                Visibility = System.Windows.Visibility.Visible;
                DeepMV = new ViewModels.DeepViewModel();
                // DeepMV must exist before this call, because the call reads DeepMV.IsDataLoaded.
                DeepViewModel_Loaded(new object(), new RoutedEventArgs());
            }
        }
        public void LoadComponent()
        {
            Load = true;
            Visibility = System.Windows.Visibility.Visible;
            DeepViewModel_Loaded(new object(), new RoutedEventArgs());
        }

        private void DeepViewModel_Loaded(object sender, RoutedEventArgs e)
        {
            if (!DeepMV.IsDataLoaded && Load == true)
            {
                // With an EventHandler target, this subscription binds the EventArgs overload
                // below, which is the completion handler.
                DeepMV.Loaded += DeepViewModel_Loaded;
                DeepMV.LoadChannel(Si, Di, AdrID);
                if (num == 0)
                {
                    // The lists are bound before they fill; later Add calls reach them through
                    // ObservableCollection notifications.
                    listSi.ItemsSource = DeepMV.mySiList;
                    listDi.ItemsSource = DeepMV.myDiList;
                }
                num++;
            }
        }

        /// <summary>
        /// Raised from the web callback, so UI updates are posted through the Dispatcher.
        /// </summary>
        private void DeepViewModel_Loaded(object sender, EventArgs e)
        {
            //更新用户界面
            this.Dispatcher.BeginInvoke(() =>
            {
                listSi.Visibility = Visibility.Visible;
                prog.IsVisible = false;
                btnSearch.IsEnabled = true;
                btnSearch.Content = "";
                Load = false;
            });
        }     

        private void btnSearch_Click(object sender, RoutedEventArgs e)
        {
            prog.IsVisible = true;
            prog.Text = "数据查找中...";
            NavigationService.Navigate(new Uri("/Result.xaml?si=" + Si + "&di=" + Di + "&adr=" + Adr + "&adrID=" + AdrID, UriKind.Relative));
            prog.IsVisible = false;
        }

        private void listSi_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count > 0)
            {
                // Only the first added item is used; a pure deselection leaves Si as it was.
                Si = ((MySiList)e.AddedItems[0]).value;
            }
        }

        private void listDi_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count > 0)
            {
                Di = ((MySiList)e.AddedItems[0]).value;
            }
        }
    }
}

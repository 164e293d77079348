/*
 * On each Loaded event, reads si, di and adrID from the navigation query, creates a fresh
 * ResultViewModel and starts its fetch, binding the returned names to lbResult. A tray progress
 * indicator spins until the view model's Loaded event hides it on the UI thread. A missing network
 * only shows a message, and the fetch is still attempted.
 */
using System;
using System.Net.NetworkInformation;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;

namespace ChinaZuocheApp
{
    public partial class Result : PhoneApplicationPage
    {
        ProgressIndicator prog;
        /// <summary>
        /// These hold the query values passed to ResultMV.LoadChannel; adrID is stored in m.
        /// </summary>
        string si="",di="",m="";
        public Result()
        {
            InitializeComponent();
            Loaded += new RoutedEventHandler(Result_Loaded);
        }
        private void Result_Loaded(object sender, RoutedEventArgs e)
        {
            si = NavigationContext.QueryString["si"].ToString();
            di = NavigationContext.QueryString["di"].ToString();
            m = NavigationContext.QueryString["adrID"].ToString();
            tbInfo.Text = "你要查找的坐车线路如下:";
            if (!NetworkInterface.GetIsNetworkAvailable())
            {
                MessageBox.Show("Sorry no network(没有网络)");
            }
            Load = true;
            SystemTray.SetIsVisible(this, true);
            SystemTray.SetOpacity(this, 0.5);
            SystemTray.SetForegroundColor(this, Colors.White);
            prog = new ProgressIndicator();
            prog.IsVisible = true;
            prog.IsIndeterminate = true;
            prog.Text = "加载中...";

            SystemTray.SetProgressIndicator(this, prog);
            Visibility = System.Windows.Visibility.Visible;
            // A new view model on every page load means IsDataLoaded starts false, so every Loaded
            // event fetches again.
            ResultMV = new ViewModels.ResultViewModel();
            ResultViewModel_Loaded(new object(), new RoutedEventArgs());
        }
        private ViewModels.ResultViewModel ResultMV { get; set; }
        private string Cat { get; set; }
        private Boolean Load { get; set; }
        public void LoadComponent()
        {
            // LoadComponent relies on ResultMV having already been created by Result_Loaded.
            Load = true;
            Visibility = System.Windows.Visibility.Visible;
            ResultViewModel_Loaded(new object(), new RoutedEventArgs());
        }

        private void ResultViewModel_Loaded(object sender, RoutedEventArgs e)
        {
            if (!ResultMV.IsDataLoaded && Load == true)
            {
                // Subscribing with an EventHandler selects the EventArgs overload below, which is
                // the completion handler.
                ResultMV.Loaded += ResultViewModel_Loaded;
                ResultMV.LoadChannel(si,di,m);
                lbResult.ItemsSource = ResultMV.resultList;
            }
        }

        /// <summary>
        /// Runs when ResultMV finishes; UI changes are posted through the Dispatcher because the
        /// call comes from the web callback.
        /// </summary>
        private void ResultViewModel_Loaded(object sender, EventArgs e)
        {
            //更新用户界面
            this.Dispatcher.BeginInvoke(() =>
            {
                lbResult.Visibility = Visibility.Visible;
                prog.IsVisible = false;
            });
        }
    }
}

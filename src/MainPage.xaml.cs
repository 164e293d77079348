/*
 * When the network is available, the constructor creates a CityViewModel, shows a tray progress
 * indicator and starts the city fetch bound to listCity; otherwise it disables the inputs and
 * btnSearch. Choosing a city stores its name and code in Adr and AdrID. btnSearch requires both
 * text boxes to be filled, then queries a search service with their text and AdrID. The reply's
 * result picks the next step: "1" opens DeepSearch, "-1" shows a no-route message, and anything
 * else opens Result.
 */
using System;
using System.Net;
using System.Net.NetworkInformation;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
namespace ChinaZuocheApp
{
    public partial class MainPage : PhoneApplicationPage
    {
        private ViewModels.CityViewModel CityMV { get; set; }
        public string Si { get; set; }
        public string Di { get; set; }
        public string Adr { get; set; }
        public string AdrID { get; set; }
        /// <summary>
        /// Gate for CityViewModel_Loaded. It is set before each fetch attempt and is not cleared in
        /// this class.
        /// </summary>
        private Boolean Load { get; set; }
        ProgressIndicator prog;

        public void LoadComponent()
        {
            Load = true;
            Visibility = System.Windows.Visibility.Visible;
            CityViewModel_Loaded(new object(), new RoutedEventArgs());
        }

        private void CityViewModel_Loaded(object sender, RoutedEventArgs e)
        {
            if (!CityMV.IsDataLoaded && Load == true)
            {
                // An EventHandler subscription binds the EventArgs overload, which runs when the
                // city list arrives.
                CityMV.Loaded += CityViewModel_Loaded;
                CityMV.LoadChannel();
                listCity.ItemsSource = CityMV.timelineList;
            }
        }

        private void CityViewModel_Loaded(object sender, EventArgs e)
        {
            //更新用户界面
            this.Dispatcher.BeginInvoke(() =>
            {
                listCity.Visibility = Visibility.Visible;
                prog.IsVisible = false;
                btnSearch.IsEnabled = true;
            });
        }

        public MainPage()
        {
            this.InitializeComponent();
            if (!NetworkInterface.GetIsNetworkAvailable())
            {
                MessageBox.Show("Sorry no network(没有网络)");
                tbDi.IsEnabled = false;
                tbSi.IsEnabled = false;
                btnSearch.IsEnabled = false;
                btnSearch.Content = "";
            }
            // prog and CityMV are created only in this branch; with no network they stay null.
            if (NetworkInterface.GetIsNetworkAvailable())
            {
                // 设置页面的数据上下文
                CityMV = new ViewModels.CityViewModel();
                Load = true;
                SystemTray.SetIsVisible(this, true);
                SystemTray.SetOpacity(this, 0.5);
                SystemTray.SetForegroundColor(this, Colors.White);
                prog = new ProgressIndicator();
                prog.IsVisible = true;
                prog.IsIndeterminate = true;
                prog.Text = "所在城市加载中...";
                btnSearch.IsEnabled = false;
                SystemTray.SetProgressIndicator(this, prog);
                Visibility = System.Windows.Visibility.Visible;
                CityViewModel_Loaded(new object(), new RoutedEventArgs());
            }
        }
        private void listCity_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count > 0)
            {
                Adr = ((ViewModels.CityViewModelItem)e.AddedItems[0]).name;
                AdrID = ((ViewModels.CityViewModelItem)e.AddedItems[0]).code;
            }
        }


        private void btnSearch_Click(object sender, RoutedEventArgs e)
        {
            // Each empty box shows its own message, so both messages can appear in turn. The
            // request goes out only when neither box is empty.
            if (tbSi.Text == "")
            {
                MessageBox.Show("起点不能为空");
            }
            if(tbDi.Text == "")
            {
                MessageBox.Show("终点不能为空");
            }
            if (tbSi.Text!="" && tbDi.Text !="") 
            {
                Si = tbSi.Text;
                Di = tbDi.Text;
                // prog exists here because the constructor disables btnSearch whenever it skips
                // creating prog.
                prog.Text = "查找中...";
                prog.IsVisible = true;
                SystemTray.SetProgressIndicator(this, prog);
                WebClient webClient = new WebClient();
                webClient.OpenReadCompleted += new OpenReadCompletedEventHandler(webClient_OpenReadCompleted);
                // AdrID is null until a city is selected, and concatenating null adds nothing, so
                // m is then empty.
                string serviceUrl = "http://transit-api.example/Zuoche/China/Search/?si="+tbSi.Text+"&di="+tbDi.Text+"&m="+AdrID;
                webClient.OpenReadAsync(new Uri(serviceUrl), UriKind.Absolute);
            }
        }
        /// <summary>
        /// 数据加载完成时处理该事件
        /// </summary>
        private void webClient_OpenReadCompleted(object sender, OpenReadCompletedEventArgs e)
        {
            try
            {
                System.Runtime.Serialization.Json.DataContractJsonSerializer serializer = new System.Runtime.Serialization.Json.DataContractJsonSerializer(typeof(JsonResult));
                // e.Result throws if the request failed. A body that isn't a JsonResult makes list
                // null, so the next line throws. Both cases end in the catch.
                var list = serializer.ReadObject(e.Result) as JsonResult;
                if (list.result == "1")
                {
                    // Example: a reply of {"result":"1"} lands here. The text box values are sent,
                    // and they match Si and Di unless the boxes were edited after the click.
                    NavigationService.Navigate(new Uri("/DeepSearch.xaml?si=" + tbSi.Text + "&di=" + tbDi.Text + "&adr=" + Adr + "&adrID=" + AdrID, UriKind.Relative));
                }
                else if(list.result == "-1")
                {
                    MessageBox.Show("没有你找的路线，请重新选择");
                }
                else
                {
                    NavigationService.Navigate(new Uri("/Result.xaml?si=" + tbSi.Text + "&di=" + tbDi.Text + "&adr=" + Adr + "&adrID=" + AdrID, UriKind.Relative));
                }
                prog.IsVisible = false;
            }
            catch 
            {
                MessageBox.Show("网络服务异常！");
                // Hiding the tray also hides prog, which the try block would otherwise have turned
                // off.
                SystemTray.IsVisible = false; 
            }
            
           
        }
    }
}

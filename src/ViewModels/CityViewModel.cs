/*
 * Fetches a JSON array of city entries from a web service and appends them to timelineList, which
 * pages bind to directly. LoadChannel starts the asynchronous read. The completion callback
 * deserializes the array, adds each item, sets IsDataLoaded and then raises Loaded. Any failure,
 * such as a network error or a body that isn't the expected array, shows an error message and
 * hides the system tray, and Loaded is not raised.
 */
using System;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using System.Net;
using System.Xml.Linq;
using System.Collections.ObjectModel;
using System.Windows.Media.Animation;
using System.IO.IsolatedStorage;
using System.Runtime.Serialization.Json;
using System.Threading;
using System.Windows;

namespace ChinaZuocheApp.ViewModels
{
    public class CityViewModel
    {
        /// <summary>
        /// Backing delegate for Loaded, which the add and remove accessors combine into.
        /// </summary>
        private EventHandler _loaded;
        //列表
        public ObservableCollection<CityViewModelItem> timelineList;
        public CityViewModel()
        {
            timelineList = new ObservableCollection<CityViewModelItem>();
        }
         
        public void LoadChannel()
        {
            //进行网络异步读取 
            WebClient wc = new WebClient();
            wc.OpenReadCompleted += new
                OpenReadCompletedEventHandler(webClient_OpenReadCompleted);
            var uri = new Uri("http://course.example/zuoche/china/index");
            wc.OpenReadAsync(uri, UriKind.Absolute);
        }
        /// <summary>
        /// Exposes the same collection instance as the timelineList field.
        /// </summary>
        public ObservableCollection<CityViewModelItem> TimeLineList
        {
            get { return this.timelineList; }
        }
        private void webClient_OpenReadCompleted(object sender, OpenReadCompletedEventArgs e)
        {
            try
            {
                //网络服务
                DataContractJsonSerializer dataContractJsonSerializer = new DataContractJsonSerializer(typeof(ObservableCollection<CityViewModelItem>));
                ObservableCollection<CityViewModelItem> resultTimeLineList = dataContractJsonSerializer.ReadObject(e.Result) as ObservableCollection<CityViewModelItem>;
                // Items are appended, so a second LoadChannel call adds the cities a second time.
                foreach (var item in resultTimeLineList)
                {
                    timelineList.Add(item);
                }
                this.IsDataLoaded = true;
                // CompareExchange with null and null only reads _loaded atomically. The local copy
                // keeps the check and the call on the same handler list.
                EventHandler eventHandler = Interlocked.CompareExchange(ref _loaded, null, null);
                if (eventHandler != null)
                {
                    eventHandler(this, e);
                }
                status = 1;//加载完成结束加载
            }
            catch
            {
                MessageBox.Show("网络服务异常！");
                SystemTray.IsVisible = false;
            }
        }
        public bool IsDataLoaded
        {
            get;
            private set;
        }
        public event EventHandler Loaded
        {
            add
            {
                _loaded = (EventHandler)Delegate.Combine(_loaded, value);
            }
            remove
            {
                _loaded = (EventHandler)Delegate.Remove(_loaded, value);
            }
        }
        public int status = 1;//类初始状态为加载完成
    }
}

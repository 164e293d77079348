/*
 * Fetches one JSON object holding two key/value lists, siList and diList, for the given si, di and
 * m values. LoadChannel only starts the asynchronous read. The callback deserializes a
 * DeepViewModelItem, keeps it in timelineList, copies each pair into the MySiList collections that
 * DeepSearch binds, sets IsDataLoaded and raises Loaded. Any exception along the way shows an
 * error message, hides the tray, and skips raising Loaded.
 */
using System;
using System.Net;
using System.Collections.Generic;
using System.Threading;
using System.Windows;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using System.Runtime.Serialization;
namespace ChinaZuocheApp.ViewModels
{
    /// <summary>
    /// One key/value pair as it appears in the siList or diList of the JSON reply.
    /// </summary>
    public class StationValue
    {
        [DataMember]
        public string key { get; set; }
        [DataMember]
        public string value { get; set; }
    }
    /// <summary>
    /// Binding-side copy of a pair; DeepSearch reads value from the selected items.
    /// </summary>
    public class MySiList
    { 
        public string key { get; set; }
        public string value { get; set; }
    }
    [DataContract]
    public class DeepViewModelItem
    {        
        [DataMember]
        public IList<StationValue> siList { get; set; }
        [DataMember]
        public IList<StationValue> diList { get; set; }
    }
    public class DeepViewModel
    {
        public System.Collections.ObjectModel.ObservableCollection<DeepViewModelItem> timelineList;
        public System.Collections.ObjectModel.ObservableCollection<MySiList> mySiList;
        public System.Collections.ObjectModel.ObservableCollection<MySiList> myDiList;
        public DeepViewModel()
        {            
            this.timelineList = new System.Collections.ObjectModel.ObservableCollection<DeepViewModelItem>();
            this.mySiList = new System.Collections.ObjectModel.ObservableCollection<MySiList>();
            this.myDiList = new System.Collections.ObjectModel.ObservableCollection<MySiList>();
        }
        /// <summary>
        /// 载入JSON数据
        /// </summary>
        public void LoadChannel(string si,string di,string m)
        {
            WebClient webClient = new WebClient();
            webClient.OpenReadCompleted += new OpenReadCompletedEventHandler(webClient_OpenReadCompleted);
            // m is sent as given; DeepSearch passes its AdrID here.
            string serviceUrl = "http://transit-api.example/Zuoche/China/DeepSearch/?si="+si+"&di="+di+"&m="+m;

            webClient.OpenReadAsync(new Uri(serviceUrl), UriKind.Absolute);
        }
        /// <summary>
        /// 存取需要在屏幕上显示的数据
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<DeepViewModelItem> TimeLineList
        {
            get
            {
                return this.timelineList;
            }
        }
        /// <summary>
        /// 数据加载完成时处理该事件
        /// </summary>
        private void webClient_OpenReadCompleted(object sender, OpenReadCompletedEventArgs e)
        {
            try
            {
                /** 
                 * 数据处理 
                 */
               
                System.Runtime.Serialization.Json.DataContractJsonSerializer serializer = new System.Runtime.Serialization.Json.DataContractJsonSerializer(typeof(DeepViewModelItem));
                DeepViewModelItem list = serializer.ReadObject(e.Result) as DeepViewModelItem;
                // The whole reply object is kept in timelineList, one entry per completed fetch.
                this.timelineList.Add(list);
                MySiList ss;
                // Example: a siList of two pairs adds two MySiList entries in the same order. A
                // reply without siList or diList leaves that property null, so the loop throws and
                // the catch runs before IsDataLoaded is set.
                foreach (var q in list.siList)
                {
                    ss=new MySiList();
                    ss.key = q.key;
                    ss.value = q.value;
                    mySiList.Add(ss);
                }
                MySiList s;
                foreach (var p in list.diList)
                {
                    s=new MySiList();
                    s.key = p.key;
                    s.value = p.value;
                    myDiList.Add(s);
                }
                this.IsDataLoaded = true;

                /**
                 * 触发Loaded完成事件
                 */
                
                    var handler = Interlocked.CompareExchange(ref _loaded, null, null);
                    // The handler was read atomically into a local first, so a concurrent remove
                    // cannot null it between the check and the call.
                    if (handler != null)
                        handler(this, e);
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
        private EventHandler _loaded;
        public event EventHandler Loaded
        {
            add
            {
                EventHandler handler;
                EventHandler newHandler = null;
                // Lock-free add: reads _loaded, builds the combined delegate, and retries if
                // another thread changed _loaded in between, since CompareExchange swaps only when
                // the field still equals the snapshot.
                do { handler = _loaded; newHandler = (EventHandler)Delegate.Combine(handler, value); } while (Interlocked.CompareExchange(ref _loaded, newHandler, handler) != handler);
            }
            remove
            {
                EventHandler handler;
                EventHandler newHandler = null;
                // Same retry loop for removal. Removing a handler that isn't subscribed leaves the
                // list unchanged.
                do { handler = _loaded; newHandler = (EventHandler)Delegate.Remove(handler, value); } while (Interlocked.CompareExchange(ref _loaded, newHandler, handler) != handler);
            }
        }
    }
}

/*
 * Fetches route results for the given si, di and m values as a JSON object and copies the Name of
 * each entry in its resultList into the observable resultList that the Result page binds.
 * LoadChannel starts the asynchronous read. The callback deserializes a ResultViewModelItem,
 * stores it in timelineList, fills resultList, sets IsDataLoaded and raises Loaded through a
 * snapshot of the handler list. Errors show a message and hide the tray without raising Loaded.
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
    /// One entry of the reply's resultList; only Name is read from the JSON.
    /// </summary>
    [DataContract]
    public class Result
    {
        [DataMember]
        public string Name { get; set; }
    }
    [DataContract]
    public class ResultViewModelItem
    {
        /// <summary>
        /// result and title stay on the item kept in timelineList; the page's list takes only Name.
        /// </summary>
        [DataMember]
        public string result { get; set; }
        [DataMember]
        public string title { get; set; }
        [DataMember]
        public IList<Result> resultList { get; set; }
    }
    /// <summary>
    /// Binding-side copy that holds just the Name.
    /// </summary>
    public class ResultItem
    {
        public string Name { get; set; }
    }
    public class ResultViewModel
    {
        public System.Collections.ObjectModel.ObservableCollection<ResultViewModelItem> timelineList;
        /// <summary>
        /// Filled in place, so an ItemsSource bound before the reply arrives still updates.
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<ResultItem> resultList;
        public ResultViewModel()
        {
            this.timelineList = new System.Collections.ObjectModel.ObservableCollection<ResultViewModelItem>();
            this.resultList = new System.Collections.ObjectModel.ObservableCollection<ResultItem>();
        }
        /// <summary>
        /// 载入JSON数据
        /// </summary>
        public void LoadChannel(string si,string di,string m)
        {
            WebClient webClient = new WebClient();
            webClient.OpenReadCompleted += new OpenReadCompletedEventHandler(webClient_OpenReadCompleted);
            string serviceUrl = "http://transit-api.example/Zuoche/China/GetResults/?si="+si+"&di="+di+"&m="+m;

            webClient.OpenReadAsync(new Uri(serviceUrl), UriKind.Absolute);
        }
        /// <summary>
        /// 存取需要在屏幕上显示的数据
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<ResultViewModelItem> TimeLineList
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
                
                System.Runtime.Serialization.Json.DataContractJsonSerializer serializer = new System.Runtime.Serialization.Json.DataContractJsonSerializer(typeof(ResultViewModelItem));
                ResultViewModelItem list = serializer.ReadObject(e.Result) as ResultViewModelItem;
                this.timelineList.Add(list);
                ResultItem ss;
                // Example: a resultList of three entries adds three ResultItem rows in reply
                // order. A null resultList throws and falls into the catch.
                foreach (var q in list.resultList)
                {
                    ss=new ResultItem();
                    ss.Name = q.Name;
                    resultList.Add(ss);
                }
                this.IsDataLoaded = true;

                /**
                 * 触发Loaded完成事件
                 */

                var handler = Interlocked.CompareExchange(ref _loaded, null, null);
                // The delegate was read atomically into a local, so the null check and the call
                // see the same list.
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
                // Compare-and-swap retry loop: the new delegate is stored only if _loaded still
                // equals the snapshot; otherwise it is combined again.
                do { handler = _loaded; newHandler = (EventHandler)Delegate.Combine(handler, value); } while (Interlocked.CompareExchange(ref _loaded, newHandler, handler) != handler);
            }
            remove
            {
                EventHandler handler;
                EventHandler newHandler = null;
                // Same retry loop for removal.
                do { handler = _loaded; newHandler = (EventHandler)Delegate.Remove(handler, value); } while (Interlocked.CompareExchange(ref _loaded, newHandler, handler) != handler);
            }
        }
    }
}

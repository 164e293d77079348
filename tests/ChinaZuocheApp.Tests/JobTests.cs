/*
 * Drives the app end to end: each test gets a fresh Phone, sends it the same commands a user would
 * type, and checks the page that is showing, the contents of its controls and the text written to
 * the console. One TransitServer, started once for the whole class, answers the app's web requests
 * because the default proxy points at it. Two pieces of process-wide state are set in the
 * constructor, the console writer and the default proxy, and the last test points the proxy
 * elsewhere to make requests fail and then points it back to see the page recover.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Windows.Controls;
using ChinaZuocheApp;
using Microsoft.AspNetCore.Builder;
using Microsoft.Phone.Controls;
using PhoneHost;
using TransitApi;
using Xunit;

namespace ChinaZuocheApp.Tests
{
    public class JobTests
    {
        /// <summary>
        /// Port 0 has the system pick a free port; server.Urls then holds the bound address that
        /// the proxy below uses.
        /// </summary>
        private static readonly WebApplication server = TransitServer.Start("http://127.0.0.1:0");
        private readonly StringWriter output = new StringWriter();
        private readonly Phone phone = new Phone();

        public JobTests()
        {
            // Captures everything the app and the phone print, including message box text and each
            // Settle's page dump, so tests can assert on it.
            Console.SetOut(output);
            // Every request the app makes, whatever its host, goes through this proxy and so
            // reaches the test server.
            WebRequest.DefaultWebProxy = new WebProxy(server.Urls.First());
        }

        private T Find<T>(string name)
        {
            return (T)phone.Page.FindName(name);
        }

        private string[] Items(string name)
        {
            var items = Find<ItemsControl>(name);
            // Reads each item's display text through DisplayMemberPath, the same way the phone
            // prints lists.
            return items.ItemsSource.Cast<object>().Select(item => (string)item.GetType().GetProperty(items.DisplayMemberPath).GetValue(item)).ToArray();
        }

        /// <summary>
        /// Each Run settles before returning, so both boxes are filled before the search button is
        /// tapped.
        /// </summary>
        private void Search(string si, string di)
        {
            phone.Run("tbSi " + si);
            phone.Run("tbDi " + di);
            phone.Run("btnSearch");
        }

        [Fact]
        public void StartListsTheCitiesWithTheFirstPicked()
        {
            phone.Start();

            Assert.IsType<MainPage>(phone.Page);
            Assert.Equal(new[] { "青河", "云港" }, Items("listCity"));
            Assert.Equal(0, Find<ListPicker>("listCity").SelectedIndex);
            Assert.True(Find<Button>("btnSearch").IsEnabled);
        }

        [Fact]
        public void SearchWithWholeNamesInThePickedCityListsTheRoutes()
        {
            phone.Start();
            // Picks the second city; the search below uses that city's lines.
            phone.Run("listCity 1");
            Search("码头", "灯塔");

            Assert.IsType<ChinaZuocheApp.Result>(phone.Page);
            // No single line holds both stations, so the server offers the route with a transfer,
            // joining the leg on one line to the leg on the next.
            Assert.Equal(new[] { "8路 码头→中山路→市政府→南湖（3站），在南湖换乘9路 南湖→海滨公园→灯塔（2站）" }, Items("lbResult"));
        }

        [Fact]
        public void SearchWithPartsOfNamesOffersStationsAndSearchesThePicked()
        {
            phone.Start();
            // Partial names match stations without matching one exactly, so the app opens
            // DeepSearch for the city picked by default, the first one.
            Search("人民", "公园");

            Assert.IsType<DeepSearch>(phone.Page);
            Assert.Equal("青河", Find<TextBlock>("tbAdress").Text);
            Assert.Equal(new[] { "人民广场", "人民医院" }, Items("listSi"));
            Assert.Equal(new[] { "东湖公园" }, Items("listDi"));

            // Picks the second start station, 人民医院, in place of the one picked by default.
            phone.Run("listSi 1");
            phone.Run("btnSearch");

            Assert.IsType<ChinaZuocheApp.Result>(phone.Page);
            Assert.StartsWith("2路 人民医院→人民广场（1站），在人民广场换乘1路", Items("lbResult").Single());
        }

        [Fact]
        public void SearchThatCannotBeMadeShowsAMessageAndStays()
        {
            phone.Start();
            Search("天安门", "东门");
            Assert.Contains("没有你找的路线，请重新选择", output.ToString());

            Search("", "");
            Assert.Contains("起点不能为空", output.ToString());
            Assert.Contains("终点不能为空", output.ToString());
            Assert.IsType<MainPage>(phone.Page);
        }

        [Fact]
        public void LoadComponentLoadsWhatAFailedLoadMissed()
        {
            // Points requests at a port that is expected to refuse them, so the city list fails to
            // load and the search button is left disabled.
            WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:1");
            phone.Start();
            Assert.Contains("网络服务异常！", output.ToString());
            Assert.False(Find<Button>("btnSearch").IsEnabled);

            WebRequest.DefaultWebProxy = new WebProxy(server.Urls.First());
            ((MainPage)phone.Page).LoadComponent();
            phone.Settle();
            Assert.Equal(new[] { "青河", "云港" }, Items("listCity"));
            Assert.True(Find<Button>("btnSearch").IsEnabled);

            WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:1");
            // Navigates straight to DeepSearch with the query string its page reads, so its own
            // load fails while the proxy points at the refusing port.
            phone.App.RootFrame.Navigate(new Uri("/DeepSearch.xaml?si=人民&di=公园&adr=青河&adrID=101", UriKind.Relative));
            phone.Settle();
            Assert.Empty(Items("listSi"));

            WebRequest.DefaultWebProxy = new WebProxy(server.Urls.First());
            ((DeepSearch)phone.Page).LoadComponent();
            phone.Settle();
            Assert.Equal(new[] { "人民广场", "人民医院" }, Items("listSi"));
        }
    }
}

/*
 * One city entry from the JSON array; MainPage copies name into Adr and code into AdrID on
 * selection.
 */
using System.Windows;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using System.Runtime.Serialization;
namespace ChinaZuocheApp.ViewModels
{
    [DataContract]
    public class CityViewModelItem
    {
        [DataMember]
        public string code { get; set; }
        [DataMember]
        public string name { get; set; }
    }
}

/*
 * Data contract for a JSON reply holding one string field named result.
 */
using System.Runtime.Serialization;
namespace ChinaZuocheApp
{
    [DataContract]
    public class JsonResult
    {
        [DataMember]
        public string result { get; set; }
    }
}

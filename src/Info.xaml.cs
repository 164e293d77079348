/*
 * Code-behind for a page that only loads its XAML and has no logic of its own.
 */
using System.Windows;
using System.Windows.Controls;
using Microsoft.Phone.Controls;
namespace ChinaZuocheApp
{
    public partial class Info : PhoneApplicationPage
    {
        // 构造函数
        public Info()
        {
            InitializeComponent();
        }
    }
}

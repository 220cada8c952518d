using System.Windows;

namespace IEProxySwitch.updates
{
    /// <summary>
    /// Tells the user that a newer version is available.
    /// </summary>
    public partial class wUpdates : Window
    {
        public wUpdates()
        {
            InitializeComponent();
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}

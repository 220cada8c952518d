using System.Windows.Controls;

namespace IEProxySwitch
{
    /// <summary>
    /// The tray balloon; MainWindow fills lbHeader, lbProxyName and imgIcon before showing it.
    /// </summary>
    public partial class iIconNotifier : UserControl
    {
        public iIconNotifier()
        {
            InitializeComponent();
        }
    }
}

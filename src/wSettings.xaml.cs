/*
 * Loads three stored settings into the dialog and writes them back when OK is pressed. The
 * constructor fills the timeout choices and reads each value; OK saves each box through
 * setProprty, then records OK in result and closes.
 */
using System;
using System.Windows;
using IEProxySwitch.settings;

namespace IEProxySwitch
{
    /// <summary>
    /// Shows the stored settings; OK stores them through iProperties, Cancel stores nothing.
    /// </summary>
    public partial class wSettings : Window
    {
        /// <summary>
        /// Starts as Cancel, so closing the window any other way also reports Cancel.
        /// </summary>
        public System.Windows.Forms.DialogResult result = System.Windows.Forms.DialogResult.Cancel;

        public wSettings()
        {
            InitializeComponent();

            // The range MainWindow keeps for the notification time.
            for (int i = 2; i <= 10; i++)
            {
                cbNotificationTime.Items.Add(i);
            }

            try
            {
                cbShowNotifications.IsChecked = (bool)iProperties.getProprty(property.showTaskBarNotifications);
                cbCheckUpdates.IsChecked = (bool)iProperties.getProprty(property.CheckUpdatesOnStartup);
                // A stored value outside 2 to 10 matches no item, so nothing is selected.
                cbNotificationTime.SelectedItem = (int)iProperties.getProprty(property.notificationTimeoutSec);
            }
            catch
            {
                // A broken settings file leaves the boxes empty; OK writes them anew.
            }
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            // IsChecked is a nullable bool; comparing with true stores false for an unset box.
            iProperties.setProprty(property.showTaskBarNotifications, cbShowNotifications.IsChecked == true);
            iProperties.setProprty(property.CheckUpdatesOnStartup, cbCheckUpdates.IsChecked == true);
            // With no selection, the stored timeout is left unchanged.
            if (cbNotificationTime.SelectedItem != null)
            {
                iProperties.setProprty(property.notificationTimeoutSec, cbNotificationTime.SelectedItem);
            }

            result = System.Windows.Forms.DialogResult.OK;
            Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            result = System.Windows.Forms.DialogResult.Cancel;
            Close();
        }
    }
}

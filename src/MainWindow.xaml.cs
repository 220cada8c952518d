/*
 * Runs the main window of a tray utility that switches the system proxy between saved entries.
 * Saved proxies are loaded into a combo box. Each item holds the name as content, the ID in Tag
 * and the URL in ToolTip, and the edit panel, context menus and toggle switch read and write these
 * through the proxy store. activateProxy and deactivateProxy are the only methods that change
 * proxy state: they update currentProxyState, the toggle, tray icons, balloons and the status bar.
 * A one-second timer calls them with isOnlyUI set when the system proxy changes outside the app.
 * Two background workers, started by timers, fetch a remote XML document for update and ad data
 * and show the resulting windows when they complete.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using System.Xml;
using System.ComponentModel;
using System.IO;

using IEProxySwitch.settings;

using System.Windows.Forms;
using H.NotifyIcon;


namespace IEProxySwitch
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Polls the system proxy once a second so the window follows changes made outside it;
        /// started in Window_Loaded.
        /// </summary>
        private DispatcherTimer proxyCheckTimer = new DispatcherTimer();
        /// <summary>
        /// Alternates the status bar image and tray icon between two globe images while a proxy is
        /// active; activateProxy starts it and deactivateProxy stops it.
        /// </summary>
        private DispatcherTimer activatedProxyImages = new DispatcherTimer();
        /// <summary>
        /// Fires the remote login check, first after 10 seconds; the worker stops it and restarts
        /// it, at 90 seconds, only when the fetch or parse fails.
        /// </summary>
        private DispatcherTimer timerDoLogin = new DispatcherTimer();
        /// <summary>
        /// Fires after 10 minutes; its tick stops it before running the ad worker, so the ad is
        /// attempted a single time.
        /// </summary>
        private DispatcherTimer timerAdControl = new DispatcherTimer();

        /// <summary>
        /// Filled by doLoginWork from the remote document and reset to empty or zero when any of
        /// the four values is missing or not a number; doAdsWork needs all four set.
        /// </summary>
        private string adImageURL = "";
        private string adImageLink = "";
        private int adHeight = 0;
        private int adWidth = 0;
        /// <summary>
        /// Local temp file path of the downloaded ad image, passed to the ad window.
        /// </summary>
        private string adImgePath = "";
        /// <summary>
        /// Set by the ad worker only when the download returned a path; read in the completed
        /// handler.
        /// </summary>
        private bool isOkToShowAd = false;

        /// <summary>
        /// Written on the login worker thread and read in login_RunWorkerCompleted, which runs
        /// after DoWork has finished.
        /// </summary>
        private bool showUpdateMessage = false;


        private BackgroundWorker bgwAdsControl = new BackgroundWorker();
        private BackgroundWorker bgwLogin = new BackgroundWorker();

        /// <summary>
        /// WinForms tray icon that carries the right-click menu and the blinking icon; balloons go
        /// through myNotifyIcon instead.
        /// </summary>
        System.Windows.Forms.NotifyIcon notifyIcon = new System.Windows.Forms.NotifyIcon();

        System.Windows.Forms.ContextMenuStrip taskbarContMenu = new System.Windows.Forms.ContextMenuStrip();
        /// <summary>
        /// Kept as a field so the menu's Opening handler can enable it only while a proxy is
        /// active.
        /// </summary>
        ToolStripMenuItem miDeactivateProxy = new ToolStripMenuItem("Deactivate Proxy");

        private string loginwebpageURL = "http://vendor.example/ie-proxy-switch/app/login01.php";
        private string getFreeProxyURL = "http://proxytools.example/real-time-alive-proxy-list/";
        private string checkProxyPage = "http://proxytools.example/what-is-my-ip-address/";
        private string homePageURL = "http://vendor.example/ie-proxy-switch/";
        private string helpPageURL = "http://vendor.example/ie-proxy-switch/help";
        /// <summary>
        /// Replaced in Window_Loaded by the file name the proxy store reports; export reads it
        /// relative to the application folder.
        /// </summary>
        public string xmlfilename = "Proxy List.xml";

        /// <summary>
        /// Which globe image the next blink tick shows; flipped at the end of each tick.
        /// </summary>
        private bool tickActive = false;
        /// <summary>
        /// Mirror of the active proxy: its URL, display name and the Tag ID of the combo item it
        /// came from, "-1" when the check timer picked up a proxy set outside the app, and all
        /// empty when none is active.
        /// </summary>
        private string currentProxyURL = "";
        private string currentProxyName = "";
        public string currentProxyID = "";
        private int currentProxyState = 0; //0-deactivate 1-activated

        /// <summary>
        /// Whether the window is kept on top; toggled by the pin button.
        /// </summary>
        private bool ispinned = false;

        /// <summary>
        /// The item last right-clicked in the combo box, set by cbi_MouseRightButtonUp; the Edit
        /// and Delete menu items act on it, not on the current selection.
        /// </summary>
        ComboBoxItem rightClickedItem;
        /// <summary>
        /// The item being edited; editProxy writes the saved name and URL back into it.
        /// </summary>
        ComboBoxItem editProxySel;

        /* setting vars */
        private bool settingsIsShowNotificationsTaskBar = true;
        /// <summary>
        /// How long notifications and balloons stay, in seconds. Once settings load it is kept in
        /// 2..10 by limitNotificationTimeOut, and balloons multiply it by 1000 to get milliseconds.
        /// </summary>
        private int settingsNotificationTimeSec = 3;
        private bool settingsCheckUpdates = true;

        /// <summary>
        /// Settings are read from file before the window loads, so the welcome message in
        /// Window_Loaded already uses the stored notification time. The workers are wired here but
        /// are started only by their timers.
        /// </summary>
        public MainWindow()
        {
            InitializeComponent();

            /* initilize settings */
            iProperties.getXMLfromFile();

            /* load settings from file */
            loadSettings();

           

            this.bgwLogin.DoWork += new DoWorkEventHandler(doLoginWork);
            this.bgwLogin.RunWorkerCompleted += new RunWorkerCompletedEventHandler(login_RunWorkerCompleted);

            this.bgwAdsControl.DoWork += new DoWorkEventHandler(doAdsWork);
            this.bgwAdsControl.RunWorkerCompleted += new RunWorkerCompletedEventHandler(doAdsWork_RunWorkerCompleted);

        }



       /// <summary>
       /// Starts the app's periodic work: the ad timer, the login timer and the proxy check timer.
       /// The blink timer only gets its interval and handler here; activateProxy starts it later.
       /// </summary>
       private void Window_Loaded(object sender, RoutedEventArgs e)
        {
           

            // The store's file name is copied so the export button copies the same file the store
            // reads.
            proxy p = new proxy();
            xmlfilename = p.xmlfilename;
            loadProxyList();
            



            timerAdControl.Interval = new TimeSpan(0,10, 0);
            timerAdControl.Tick += new EventHandler(doAdsTimerTick);
            timerAdControl.Start();


            timerDoLogin.Interval = new TimeSpan(0, 0, 10);
            timerDoLogin.Tick += new EventHandler(timerLoginTick);
            timerDoLogin.Start();


            // The welcome notification uses the time already loaded in the constructor.
            notifier1.show(notifier.nType.into, "Welcome...", settingsNotificationTimeSec);


            // Half-second blink; not started here because no proxy is active yet.
            activatedProxyImages.Interval = new TimeSpan(0, 0, 0,0,500);
            activatedProxyImages.Tick += new EventHandler(activatedProxyImages_Tick);

            proxyCheckTimer.Interval = new TimeSpan(0, 0, 0,0,1000);
            proxyCheckTimer.Tick += new EventHandler(proxyCheckTimer_Tick);
            proxyCheckTimer.Start();


            /* set notify icon */
            setNotifyOnLOad();

            // These offsets are added to the XAML values rather than replacing them, so each run
            // shifts the controls further.
            btnkeepontop2.Margin = new Thickness(btnkeepontop2.Margin.Left + 15, 0, 0, 0);
            tbProxyName.Width += 5;
            tbProxyURL.Width += 5;

            btnOkPanel.Margin = new Thickness(btnOkPanel.Margin.Left+10, btnOkPanel.Margin.Top, btnOkPanel.Margin.Right, btnOkPanel.Margin.Bottom);

        }


        /// <summary>
        /// The timer is stopped first so the worker runs once; RunWorkerAsync throws if called
        /// again while the worker is still busy.
        /// </summary>
        private void doAdsTimerTick(object sender, EventArgs e)
        {
            timerAdControl.Stop();
            this.bgwAdsControl.RunWorkerAsync();
        }

        /// <summary>
        /// Runs after doAdsWork and shows the ad window only if the image was downloaded, passing
        /// the temp path, link and size.
        /// </summary>
        private void doAdsWork_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (isOkToShowAd)
            {
                adMng.adControl aC = new adMng.adControl(this.adImgePath, this.adImageLink, this.adHeight, this.adWidth);
                aC.Show();
            }
        }

        /// <summary>
        /// Needs a non-blank image URL and link and a positive size, which doLoginWork sets only
        /// when the remote document had all four. Otherwise nothing happens and no ad is shown; for
        /// example, adw 300 with adh 0 skips the ad.
        /// </summary>
        private void doAdsWork(object sender, DoWorkEventArgs e)
        {
            if (adImageURL.Trim() != "" & adImageLink.Trim() != "" && adWidth > 0 && adHeight > 0)
            {
                adImgePath = general.downloadWebURLToTempFile(adImageURL);

                // A null path means the download failed, so the flag stays false.
                if (adImgePath != null) isOkToShowAd = true;

            }
        }

        /// <summary>
        /// Fetches the remote document, reads the latest version to decide on the update prompt,
        /// then reads the ad settings. The order matters: a failed version read returns early and
        /// leaves the ad fields as they were.
        /// </summary>
        private void doLoginWork(object sender, DoWorkEventArgs e)
        {
            // Stopped so the 10-second timer does not fire again while this run is in progress or
            // after a success.
            timerDoLogin.Stop();


            XmlDocument xdS = new XmlDocument();
            // With no resolver, parsing does not fetch external DTDs or entities.
            xdS.XmlResolver = null;

            String xmlString = general.getPageHTML(5, loginwebpageURL, 3, 1500);
            // A null page leaves no document, so LoadXml below throws and the catch gives the same
            // null result as a parse error.
            if (xmlString == null) xdS = null;

            try
            {
                xdS.LoadXml(xmlString);
            }
            catch
            {
                xdS = null;
            }

            if (xdS == null)
            {
                // On failure the check is retried after 90 seconds; the code below still runs and
                // leaves through the version catch.
                timerDoLogin.Interval = new TimeSpan(0, 1, 30);
                timerDoLogin.Start();
            }

            try
            {
                // A missing version node, or text that Version cannot parse, ends the method here,
                // so the ad values are not read either.
                String version = xdS.SelectSingleNode("IEPS/version").InnerText;

                //check if updates available

                if (updates.Updater.isUpdatesAvailable(new Version(version)))
                {
                    showUpdateMessage = true;
                }

            }
            catch
            {
                return;
            }

            // Any missing node or non-integer size resets all four ad values, and the ad worker
            // then skips the ad.
            try
            {
                adImageLink = xdS.SelectSingleNode("IEPS/adLink").InnerText;
                adImageURL = xdS.SelectSingleNode("IEPS/adImage").InnerText;
                adWidth = int.Parse(xdS.SelectSingleNode("IEPS/adw").InnerText);
                adHeight = int.Parse(xdS.SelectSingleNode("IEPS/adh").InnerText);
            }
            catch
            {
                adImageLink = "";
                adImageURL = "";
                adHeight = 0;
                adWidth = 0;
            }
        }

        /// <summary>
        /// Back on the UI thread, shows the update dialog if the worker found a newer version.
        /// </summary>
        private void login_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (showUpdateMessage)
            {
                showUpdateMessageDialog();
            }
        }

        /// <summary>
        /// The version is fetched on every successful check, but the modal dialog appears only when
        /// the check-for-updates setting is on.
        /// </summary>
        private void showUpdateMessageDialog()
        {
            if (settingsCheckUpdates)
            {
                updates.wUpdates wU = new updates.wUpdates();
                wU.Owner = this;
                wU.ShowDialog();
            }
        }

        /// <summary>
        /// Fires after 10 seconds, then every 90 seconds while fetches keep failing; doLoginWork
        /// stops the timer itself.
        /// </summary>
        private void timerLoginTick(object sender, EventArgs e)
        {
            this.bgwLogin.RunWorkerAsync();
        }

        /// <summary>
        /// Builds the tray icon and its menu: Open, Deactivate Proxy, a "-" entry and Exit. The
        /// icon is loaded from the Images folder next to the executable, so the file must be
        /// present there.
        /// </summary>
        private void setNotifyOnLOad()
        {
            notifyIcon.Icon = new System.Drawing.Icon(AppDomain.CurrentDomain.BaseDirectory + "Images//globea.ico");
            notifyIcon.Visible = true;

            ToolStripMenuItem miExit = new ToolStripMenuItem("Exit");
            ToolStripMenuItem miOpen = new ToolStripMenuItem("Open");

            miOpen.Click += new EventHandler(miOpen_Click);
            miDeactivateProxy.Click += new EventHandler(miDeactivateProxy_Click);
            miExit.Click += new EventHandler(miExit_Click);

            taskbarContMenu.Items.Add(miOpen);
            taskbarContMenu.Items.Add(miDeactivateProxy);
            taskbarContMenu.Items.Add("-");
            taskbarContMenu.Items.Add(miExit);

            notifyIcon.DoubleClick += new EventHandler(notifyIcon_DoubleClick);
            taskbarContMenu.Opening += new CancelEventHandler(taskbarContMenu_Opening);

            notifyIcon.ContextMenuStrip = taskbarContMenu;
        }

        /// <summary>
        /// Deactivate is enabled only while currentProxyState is 1, checked again each time the
        /// menu opens.
        /// </summary>
        private void taskbarContMenu_Opening(object Sender, EventArgs e)
        {
            if (currentProxyState == 1)
            {
                miDeactivateProxy.Enabled = true;
            }
            else miDeactivateProxy.Enabled = false;
        }

        /// <summary>
        /// Restores and focuses the window and clears Topmost; ispinned and the pin image keep
        /// their values.
        /// </summary>
        private void miOpen_Click(object Sender, EventArgs e)
        {
            this.Topmost = false;
            this.WindowState = WindowState.Normal;
            this.Activate();
        }

        /// <summary>
        /// Goes through the full deactivate path, so the system proxy is unset too.
        /// </summary>
        private void miDeactivateProxy_Click(object Sender, EventArgs e)
        {
            deactivateProxy(false);
        }

        /// <summary>
        /// Closing the window runs Window_Closing, which hides the tray icon.
        /// </summary>
        private void miExit_Click(object Sender, EventArgs e)
        {
            this.Close();
        }

        private void notifyIcon_DoubleClick(object Sender, EventArgs e)
        {
            this.Topmost = false;
            this.WindowState = WindowState.Normal;
            this.Activate();
        }

        /// <summary>
        /// Appends every stored proxy to the combo box without clearing it; on a box that already
        /// has items this adds duplicates, so reloads use loadProxyListAndClearComboBox.
        /// </summary>
        public void loadProxyList()
        {
            proxy p = new proxy();
            List<iProxy> proxies = p.getProxiesList();

            foreach (iProxy ip in proxies)
            {
                addProxyToCombox(ip.id, ip.name, ip.url);
            }
        }

        /// <summary>
        /// Empties the combo box before refilling it from the store; used after the stored list is
        /// reset.
        /// </summary>
        public void loadProxyListAndClearComboBox()
        {
            cbProxyList.Items.Clear();

            proxy p = new proxy();
            List<iProxy> proxies = p.getProxiesList();

            foreach (iProxy ip in proxies)
            {
                addProxyToCombox(ip.id, ip.name, ip.url);
            }
        }

        /// <summary>
        /// Builds one combo item with the name as content, the ID in Tag and the URL in ToolTip.
        /// Other methods rely on this layout: activation reads the URL from ToolTip and compares
        /// Tag with currentProxyID. Each item gets its own Edit and Delete menu, and the
        /// right-click handler records which item that menu belongs to.
        /// </summary>
        private void addProxyToCombox(string id, string name, string url)
        {
            System.Windows.Controls.ContextMenu cm = new System.Windows.Controls.ContextMenu();

            System.Windows.Controls.MenuItem menuItemEdit = new System.Windows.Controls.MenuItem();
            menuItemEdit.Header = "Edit Proxy";
            menuItemEdit.Click += new RoutedEventHandler(menuItemEdit_Click);

            System.Windows.Controls.MenuItem menuItemDelete = new System.Windows.Controls.MenuItem();
            menuItemDelete.Header = "Delete Proxy";
            menuItemDelete.Click += new RoutedEventHandler(menuItemDelete_Click);

            cm.Items.Add(menuItemEdit);
            cm.Items.Add(menuItemDelete);

            ComboBoxItem cbi = new ComboBoxItem();
            cbi.Content = name;
            cbi.Tag = id;
            cbi.ToolTip = url;
            cbi.MouseRightButtonUp += new MouseButtonEventHandler(cbi_MouseRightButtonUp);
            cbi.ContextMenu = cm;

            cbProxyList.Items.Add(cbi);
        }

        /// <summary>
        /// Saves the panel's URL and name to the store and adds an item with the ID the store
        /// returns; the store takes the URL first, then the name.
        /// </summary>
        private void addNewProxy()
        {
            proxy p = new proxy();
            iProxy ip = p.addNewProxyTOList(tbProxyURL.Text.Trim(), tbProxyName.Text.Trim());

            gbEditArea.Visibility = Visibility.Hidden;

            addProxyToCombox(ip.id, ip.name, ip.url);

            notifier1.show(notifier.nType.ok, "New Proxy Added", settingsNotificationTimeSec);
        }

        /// <summary>
        /// Quiet variant used for bulk import: no panel change and no notification for each entry.
        /// </summary>
        private void addNewProxy(string name, string url)
        {
            proxy p = new proxy();
            iProxy ip = p.addNewProxyTOList(url, name);

            addProxyToCombox(ip.id, ip.name, ip.url);
        }

        /// <summary>
        /// Edits the right-clicked item rather than the selected one, and closes the drop-down so
        /// the panel can be seen.
        /// </summary>
        private void menuItemEdit_Click(object sender, RoutedEventArgs e)
        {
            editProxyPrepare(rightClickedItem);
            cbProxyList.IsDropDownOpen = false;
        }

        /// <summary>
        /// Rebuilds the proxy under the same ID from the panel text and saves it, then updates the
        /// item so the list matches without a reload.
        /// </summary>
        private void editProxy()
        {
            iProxy ip = new iProxy(tbProxyURL.Text.Trim(), tbProxyName.Text.Trim(), editProxySel.Tag.ToString());

            proxy p = new proxy();
            p.editProxy(ip);

            editProxySel.Content = tbProxyName.Text.Trim();
            editProxySel.ToolTip = tbProxyURL.Text.Trim();

            gbEditArea.Visibility = Visibility.Hidden;

            notifier1.show(notifier.nType.ok, "Saved", settingsNotificationTimeSec);
        }

        /// <summary>
        /// Refuses a null item and the active proxy, so the active entry cannot change while it is
        /// in use. Otherwise it fills the panel from the item's ToolTip and Content and sets the
        /// header that btnOkPanel_MouseLeftButtonUp uses to choose editProxy.
        /// </summary>
        public void editProxyPrepare(ComboBoxItem item)
        {
            gbEditArea.Visibility = Visibility.Hidden;

            if (item == null)
            {
                notifier1.show(notifier.nType.error, "Select proxy first!", settingsNotificationTimeSec);
            }
            else if (item.Tag.ToString() == currentProxyID)
            {
                notifier1.show(notifier.nType.error, "This proxy activated!", settingsNotificationTimeSec);
            }
            else
            {
                editProxySel = item;
                tbProxyURL.Text = item.ToolTip.ToString().Trim();
                tbProxyName.Text = item.Content.ToString().Trim();
                gbHeaderText.Content = "Edit Proxy";
                gbEditArea.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Fades a control in if its Opacity is exactly 0 and out otherwise, over the
        /// TransitionSpeed value in milliseconds; Slow gives 500 ms and Instant a zero-length
        /// animation. The animation targets the control by Name, so that name must resolve from the
        /// control passed to Begin.
        /// </summary>
        internal static void ToggleControlFadeTT(System.Windows.Controls.Control control, TransitionSpeed speed)
        {
            Storyboard storyboard = new Storyboard();
            TimeSpan duration = new TimeSpan(0, 0, 0, 0, (int)speed);

            DoubleAnimation animation = new DoubleAnimation { From = 1.0, To = 0.0, Duration = new Duration(duration) };
            if (control.Opacity == 0.0)
            {
                animation = new DoubleAnimation { From = 0.0, To = 1.0, Duration = new Duration(duration) };
            }

            Storyboard.SetTargetName(animation, control.Name);
            Storyboard.SetTargetProperty(animation, new PropertyPath("Opacity", 0));
            storyboard.Children.Add(animation);

            storyboard.Begin(control);
        }

        private void sb_Completed(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Clears the fields and sets the header text that sends OK to addNewProxy.
        /// </summary>
        public void addProxyPressed()
        {
            tbProxyURL.Text = "";
            tbProxyName.Text = "";
            gbHeaderText.Content = "Add New Proxy";
            gbEditArea.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Hides the panel and clears both fields.
        /// </summary>
        public void closeProxyEditPanel()
        {
            gbEditArea.Visibility = Visibility.Hidden;
            tbProxyName.Text = "";
            tbProxyURL.Text = "";
        }

        /// <summary>
        /// The close button is an Image whose bitmap is swapped for hover, pressed and normal
        /// states; the images come from the assembly's resources through pack URIs.
        /// </summary>
        private void Image_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            Uri src = new Uri("/IEProxySwitch;component/Images/xHover.bmp", UriKind.Relative);
            btnClosePanel.Source = new BitmapImage(src);
        }

        private void btnClosePanel_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            Uri src = new Uri("/IEProxySwitch;component/Images/xReg.bmp", UriKind.Relative);
            btnClosePanel.Source = new BitmapImage(src);
        }

        private void btnClosePanel_MouseDown(object sender, MouseButtonEventArgs e)
        {
            Uri src = new Uri("/IEProxySwitch;component/Images/xClick.bmp", UriKind.Relative);
            btnClosePanel.Source = new BitmapImage(src);
        }

        /// <summary>
        /// Release shows the hover image again, since the pointer is still over the button, then
        /// cancels the edit.
        /// </summary>
        private void btnClosePanel_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            Uri src = new Uri("/IEProxySwitch;component/Images/xHover.bmp", UriKind.Relative);
            btnClosePanel.Source = new BitmapImage(src);

            closeProxyEditPanel();

            notifier1.show(notifier.nType.warning, "Canceled...", settingsNotificationTimeSec);
        }

        /// <summary>
        /// The OK image uses the same hover, pressed and normal swap as the close image.
        /// </summary>
        private void image2_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            Uri src = new Uri("/IEProxySwitch;component/Images/okHover.png", UriKind.Relative);
            btnOkPanel.Source = new BitmapImage(src);
        }

        private void btnOkPanel_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            Uri src = new Uri("/IEProxySwitch;component/Images/okReg.png", UriKind.Relative);
            btnOkPanel.Source = new BitmapImage(src);
        }

        private void btnOkPanel_MouseDown(object sender, MouseButtonEventArgs e)
        {
            Uri src = new Uri("/IEProxySwitch;component/Images/okClick.png", UriKind.Relative);
            btnOkPanel.Source = new BitmapImage(src);
        }

        /// <summary>
        /// Only restores the hover image; saving happens in btnOkPanel_MouseLeftButtonUp.
        /// </summary>
        private void btnOkPanel_MouseUp(object sender, MouseButtonEventArgs e)
        {
            Uri src = new Uri("/IEProxySwitch;component/Images/okHover.png", UriKind.Relative);
            btnOkPanel.Source = new BitmapImage(src);
        }

        /// <summary>
        /// When the edit panel becomes visible it fades in from transparent over one second; the
        /// same event on hiding does nothing.
        /// </summary>
        private void UControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (gbEditArea.Visibility == Visibility.Visible)
            {
                Storyboard sb = new Storyboard();
                DoubleAnimation da = new DoubleAnimation();
                da.From = 0;
                da.To = 1;
                da.Duration = new Duration(TimeSpan.FromMilliseconds(1000));
                sb.Children.Add(da);

                Storyboard.SetTargetProperty(da, new PropertyPath(UIElement.OpacityProperty));
                Storyboard.SetTarget(da, gbEditArea);

                sb.Completed += new EventHandler(sb_Completed);
                sb.Begin();
            }
        }

        /// <summary>
        /// Chooses the action from the header text, lowercased and trimmed. "add new proxy" and
        /// "save current proxy" both add a new entry, and "edit proxy" saves over editProxySel. An
        /// empty URL is refused but an empty name is accepted. Renaming a header in the methods
        /// that set it requires changing the matching string here.
        /// </summary>
        private void btnOkPanel_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (tbProxyURL.Text.Trim() == "")
            {
                notifier1.show(notifier.nType.warning, "You must enter proxy!", settingsNotificationTimeSec);
            }
            else if (gbHeaderText.Content.ToString().ToLower().Trim() == "add new proxy" || gbHeaderText.Content.ToString().ToLower().Trim() == "save current proxy")
                addNewProxy();
            else if (gbHeaderText.Content.ToString().ToLower().Trim() == "edit proxy")
                editProxy();
        }

        /// <summary>
        /// Runs before the item's context menu opens, so the Edit and Delete handlers know which
        /// item was clicked.
        /// </summary>
        private void cbi_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            rightClickedItem = (ComboBoxItem)sender;
        }

        /// <summary>
        /// Removes the right-clicked item by its ID from both the store and the combo box, unless
        /// that ID is the active proxy's.
        /// </summary>
        private void menuItemDelete_Click(object sender, RoutedEventArgs e)
        {
            if (rightClickedItem.Tag.ToString() == currentProxyID)
            {
                notifier1.show(notifier.nType.error, "This proxy activated!", settingsNotificationTimeSec);
            }
            else
            {
                gbEditArea.Visibility = Visibility.Hidden;

                proxy p = new proxy();
                p.removeProxy(rightClickedItem.Tag.ToString());

                cbProxyList.Items.Remove(rightClickedItem);

                notifier1.show(notifier.nType.ok, "Proxy Deleted", settingsNotificationTimeSec);
            }
        }

        private void btnAdd_Click(object sender, RoutedEventArgs e)
        {
            addProxyPressed();
        }

        /// <summary>
        /// With nothing selected, the switch is forced back off with its Unchecked handler
        /// detached, so the reset does not run deactivateProxy and unset the system proxy.
        /// </summary>
        private void horizontalToggleSwitch1_Checked(object sender, RoutedEventArgs e)
        {
            ComboBoxItem cbi = (ComboBoxItem)cbProxyList.SelectedItem;

            if (cbi == null)
            {
                notifier1.show(notifier.nType.error, "Select Proxy First", settingsNotificationTimeSec);

                horizontalToggleSwitch1.Unchecked -= new RoutedEventHandler(horizontalToggleSwitch1_Unchecked);
                horizontalToggleSwitch1.IsChecked = false;
                horizontalToggleSwitch1.Unchecked += new RoutedEventHandler(horizontalToggleSwitch1_Unchecked);
            }
            else activateProxy(cbi.ToolTip.ToString().Trim(), cbi.Content.ToString(), cbi.Tag.ToString(), false);
        }

        private void horizontalToggleSwitch1_Unchecked(object sender, RoutedEventArgs e)
        {
            deactivateProxy(false);
        }

        /// <summary>
        /// While the switch is on, choosing another entry activates it at once; with the switch off
        /// a selection only changes the combo box.
        /// </summary>
        private void cbProxyList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBoxItem cbi = (ComboBoxItem)cbProxyList.SelectedItem;

            if (cbi == null) return;

            if (horizontalToggleSwitch1.IsChecked)
            {
                activateProxy(cbi.ToolTip.ToString().Trim(), cbi.Content.ToString(), cbi.Tag.ToString(), false);
            }
        }

        /// <summary>
        /// Compares the system's proxy status (1 on, 0 off) and address with the app's state, and
        /// calls activate or deactivate only with isOnlyUI true, so the UI follows without writing
        /// the setting back. Traced: app 0 and system 1 at address A activates A under ID "-1"; app
        /// 1 on URL B and system 1 on A does the same; app 1 and system 0 deactivates; equal states
        /// with the same address return.
        /// </summary>
        private void proxyCheckTimer_Tick(object sender, EventArgs e)
        {
            int status = Proxies.GetProxyStatus();
            string name = Proxies.GetProxyName();

            if (currentProxyState == status && status == 1)
            {
                if (name == currentProxyURL)
                {
                    return;
                }

                // The address comes from the system, so it serves as both URL and display name.
                activateProxy(name, name, "-1", true);
            }
            else
            {
                if (currentProxyState == status && status == 0)
                {
                    return;
                }

                if (currentProxyState != status && status == 0)
                {
                    deactivateProxy(true);
                }
                else if (currentProxyState != status && status == 1)
                {
                    activateProxy(name, name, "-1", true);
                }
            }
        }

        /// <summary>
        /// Alternates the globe images on each 500 ms tick, loading a new Icon from disk every
        /// time.
        /// </summary>
        private void activatedProxyImages_Tick(object sender, EventArgs e)
        {
            Uri src;
            System.Drawing.Icon oldIcon = notifyIcon.Icon;

            if (tickActive)
            {
                src = new Uri(AppDomain.CurrentDomain.BaseDirectory + "Images//globeA.png", UriKind.RelativeOrAbsolute);
                SetImage(src);
                notifyIcon.Icon = new System.Drawing.Icon(AppDomain.CurrentDomain.BaseDirectory + "Images//globea.ico");
            }
            else
            {
                src = new Uri(AppDomain.CurrentDomain.BaseDirectory + "Images//globeB.png", UriKind.RelativeOrAbsolute);
                SetImage(src);
                notifyIcon.Icon = new System.Drawing.Icon(AppDomain.CurrentDomain.BaseDirectory + "Images//globeb.ico");
            }

            // The tray shows the new icon now, so the old one's handle is freed.
            if (oldIcon != null) oldIcon.Dispose();

            tickActive = !tickActive;
        }

        /// <summary>
        /// Posts the load to the application dispatcher at Render priority. OnLoad caching reads
        /// the whole file during EndInit, so the bitmap does not keep the file open.
        /// </summary>
        private void SetImage(Uri loc)
        {
            System.Windows.Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Render, new Action(() =>
            {
                BitmapImage bi = new BitmapImage();
                bi.BeginInit();
                bi.UriSource = loc;
                bi.CacheOption = BitmapCacheOption.OnLoad;
                bi.EndInit();
                statusBarImage.Source = bi;
            }));
        }

        /// <summary>
        /// The one place that turns a proxy on. With isOnlyUI false it also writes the system
        /// setting; with true it only mirrors a change the check timer found. The switch is
        /// disabled during the update and set to checked with its Checked handler detached, so
        /// setting it does not call back into this method.
        /// </summary>
        private void activateProxy(string proxy, string proxyname, string proxyID, bool isOnlyUI)
        {
            myNotifyIcon.CloseBalloon();

            iIconNotifier balloon = new iIconNotifier();

            horizontalToggleSwitch1.IsEnabled = false;

            // The state and current fields are set first; the check timer compares against them on
            // its next tick.
            currentProxyState = 1;

            horizontalToggleSwitch1.Checked -= new RoutedEventHandler(horizontalToggleSwitch1_Checked);
            horizontalToggleSwitch1.IsChecked = true;
            horizontalToggleSwitch1.Checked += new RoutedEventHandler(horizontalToggleSwitch1_Checked);

            currentProxyID = proxyID;
            currentProxyURL = proxy;
            currentProxyName = proxyname;

            if (!isOnlyUI)
            {
                notifier1.show(notifier.nType.into, "Activating Proxy...", settingsNotificationTimeSec);
                Proxies.SetProxy(proxy);
            }

            balloon.lbHeader.Content = "Proxy Activated";
            balloon.lbProxyName.Content = proxyname;
            Uri src = new Uri(AppDomain.CurrentDomain.BaseDirectory + "Images//globeB.png", UriKind.RelativeOrAbsolute);
            balloon.imgIcon.Source = new BitmapImage(src);

            // The balloon appears only when taskbar notifications are on; its timeout is in
            // milliseconds, so 3 seconds becomes 3000.
            if (settingsIsShowNotificationsTaskBar)
            {
                myNotifyIcon.ShowCustomBalloon(balloon, System.Windows.Controls.Primitives.PopupAnimation.Slide, settingsNotificationTimeSec * 1000);
            }

            notifier1.show(notifier.nType.ok, "Proxy Activated", settingsNotificationTimeSec);

            // Starts the blinking of the status bar and tray icons.
            activatedProxyImages.Start();

            statusBarImageItem.ToolTip = "Proxy Active";
            statusBarLable.Content = proxyname;
            statusBarLable.ToolTip = proxy;

            horizontalToggleSwitch1.IsEnabled = true;
        }

        /// <summary>
        /// The one place that turns the proxy off, the mirror of activateProxy. It clears the
        /// current fields, resets the switch with Unchecked detached so it does not call back here,
        /// and unsets the system proxy unless isOnlyUI is true.
        /// </summary>
        private void deactivateProxy(bool isOnlyUI)
        {
            iIconNotifier balloon = new iIconNotifier();

            myNotifyIcon.CloseBalloon();

            horizontalToggleSwitch1.IsEnabled = false;

            horizontalToggleSwitch1.Unchecked -= new RoutedEventHandler(horizontalToggleSwitch1_Unchecked);
            horizontalToggleSwitch1.IsChecked = false;
            horizontalToggleSwitch1.Unchecked += new RoutedEventHandler(horizontalToggleSwitch1_Unchecked);

            currentProxyState = 0;
            currentProxyID = "";
            currentProxyName = "";
            currentProxyURL = "";

            if (!isOnlyUI)
            {
                notifier1.show(notifier.nType.into, "Deactivating Proxy...", settingsNotificationTimeSec);
                Proxies.UnsetProxy();
            }

            if (settingsIsShowNotificationsTaskBar)
            {
                myNotifyIcon.ShowCustomBalloon(balloon, System.Windows.Controls.Primitives.PopupAnimation.Slide, settingsNotificationTimeSec * 1000);
            }

            balloon.lbHeader.Content = "Proxy Deactivated";
            balloon.lbProxyName.Content = "";

            // Puts the tray icon back to the first globe image, since blinking may have left the
            // second one showing.
            notifyIcon.Icon = new System.Drawing.Icon(AppDomain.CurrentDomain.BaseDirectory + "Images//globea.ico");

            notifier1.show(notifier.nType.warning, "Proxy Deactivated", settingsNotificationTimeSec);

            activatedProxyImages.Stop();

            statusBarImageItem.ToolTip = "Proxy not active";

            horizontalToggleSwitch1.IsEnabled = true;

            // The status bar image and label go back to the inactive look.
            Uri src = new Uri(AppDomain.CurrentDomain.BaseDirectory + "Images//globeA.png", UriKind.RelativeOrAbsolute);
            statusBarLable.Content = "";
            statusBarLable.ToolTip = "";
            SetImage(src);
        }

        /// <summary>
        /// Copies the active proxy into the panel with the header that sends OK to addNewProxy, so
        /// a proxy found by the check timer can be saved as an entry.
        /// </summary>
        private void btnSaveCorrentProxy_Click(object sender, RoutedEventArgs e)
        {
            tbProxyURL.Text = currentProxyURL;
            tbProxyName.Text = currentProxyName;
            gbHeaderText.Content = "Save Current Proxy";
            gbEditArea.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Copies the active URL; the context menu disables this button while no proxy is active.
        /// </summary>
        private void btnCopyCurrentProxyToClip_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.Clipboard.SetText(currentProxyURL);
        }

        /// <summary>
        /// Both current-proxy buttons are enabled only while a proxy is active.
        /// </summary>
        private void ContextMenu_Opened(object sender, RoutedEventArgs e)
        {
            if (currentProxyState == 1)
            {
                btnCopyCurrentProxyToClip.IsEnabled = true;
                btnSaveCorrentProxy.IsEnabled = true;
            }
            else
            {
                btnCopyCurrentProxyToClip.IsEnabled = false;
                btnSaveCorrentProxy.IsEnabled = false;
            }
        }

        /// <summary>
        /// Settings are reloaded only when the dialog reports OK.
        /// </summary>
        private void btnSettings_Click(object sender, RoutedEventArgs e)
        {
            wSettings ws = new wSettings();
            ws.Owner = this;
            ws.ShowDialog();

            if (ws.result == System.Windows.Forms.DialogResult.OK)
            {
                loadSettings();
            }
        }

        /// <summary>
        /// Reads all three settings before assigning any, so one failed read or cast leaves all
        /// three fields at their current values. The catch then offers to write a new settings
        /// file, which is not reloaded here.
        /// </summary>
        private void loadSettings()
        {
            try
            {
                bool checkUpdates = (bool)iProperties.getProprty(property.CheckUpdatesOnStartup);
                bool showTaskBarNotifications = (bool)iProperties.getProprty(property.showTaskBarNotifications);
                int notificationTimeout = (int)iProperties.getProprty(property.notificationTimeoutSec);

                settingsCheckUpdates = checkUpdates;
                settingsIsShowNotificationsTaskBar = showTaskBarNotifications;
                settingsNotificationTimeSec = limitNotificationTimeOut(notificationTimeout);
            }
            catch
            {
                MessageBoxResult result = System.Windows.MessageBox.Show("Failed to load settings XML file.\nDo you want to create new settings file?", "Fail to load settings", MessageBoxButton.YesNo, MessageBoxImage.Hand);

                if (result == MessageBoxResult.Yes)
                {
                    iProperties.createNewFile();
                }
            }
        }

        /// <summary>
        /// Clamps the notification time to 2..10 seconds: 0 or 1 gives 2, 5 stays 5, 15 gives 10.
        /// </summary>
        private int limitNotificationTimeOut(int time)
        {
            if (time <= 1)
            {
                return 2;
            }
            else if (time > 10)
            {
                return 10;
            }
            else
            {
                return time;
            }
        }

        private void btnkeepontop2_Click(object sender, RoutedEventArgs e)
        {
            pinWindow(!ispinned);
        }

        /// <summary>
        /// Sets Topmost and swaps the pin image and tooltip to match.
        /// </summary>
        private void pinWindow(bool isPin)
        {
            ispinned = isPin;
            this.Topmost = ispinned;

            Uri src;

            if (isPin)
            {
                src = new Uri("/IEProxySwitch;component/Images/pinned.png", UriKind.Relative);
                imgpin.Source = new BitmapImage(src);
                btnkeepontop2.ToolTip = "Unpin this Window";
            }
            else
            {
                src = new Uri("/IEProxySwitch;component/Images/notpinned.png", UriKind.Relative);
                imgpin.Source = new BitmapImage(src);
                btnkeepontop2.ToolTip = "Pin this Window";
            }
        }

        /// <summary>
        /// Opens the page through general.navigateToURLWebPage.
        /// </summary>
        private void btngetProxies_Click(object sender, RoutedEventArgs e)
        {
            general.navigateToURLWebPage(getFreeProxyURL);
        }

        private void btnGoToHomePage_Click(object sender, RoutedEventArgs e)
        {
            general.navigateToURLWebPage(homePageURL);
        }

        private void btnGoToHelpPage_Click(object sender, RoutedEventArgs e)
        {
            general.navigateToURLWebPage(helpPageURL);
        }

        /// <summary>
        /// Exports by copying the proxy list file from the application folder to the chosen path,
        /// overwriting any file there. A cancelled dialog does nothing, and any copy error shows
        /// "Fail Saving".
        /// </summary>
        private void btnSaveProxies_Click(object sender, RoutedEventArgs e)
        {
            if (!File.Exists(AppDomain.CurrentDomain.BaseDirectory + xmlfilename))
            {
                notifier1.show(notifier.nType.error, "Proxy File not Exist!", settingsNotificationTimeSec);
            }
            else
            {
                try
                {
                    Microsoft.Win32.SaveFileDialog dlg = new Microsoft.Win32.SaveFileDialog();
                    dlg.DefaultExt = ".xml";
                    dlg.Filter = "xml documents (.xml)|*.xml";

                    Nullable<bool> result = dlg.ShowDialog();

                    if (result == true)
                    {
                        File.Copy(AppDomain.CurrentDomain.BaseDirectory + xmlfilename, dlg.FileName, true);
                        notifier1.show(notifier.nType.ok, "File Saved", settingsNotificationTimeSec);
                    }
                }
                catch
                {
                    notifier1.show(notifier.nType.error, "Fail Saving", settingsNotificationTimeSec);
                }
            }
        }

        /// <summary>
        /// Opens the Internet Options control panel; the second argument chooses the page it opens
        /// on. An error when starting the process is shown as a notification.
        /// </summary>
        private void openNetworkSettingsOfIE()
        {
            try
            {
                System.Diagnostics.Process.Start("inetcpl.cpl", ",4");
            }
            catch
            {
                notifier1.show(notifier.nType.error, "Error Occur!", settingsNotificationTimeSec);
            }
        }

        private void btnOpenNetworkSettings_Click(object sender, RoutedEventArgs e)
        {
            openNetworkSettingsOfIE();
        }

        /// <summary>
        /// Imports by appending. Each entry in the chosen file goes through addNewProxy, so it is
        /// saved with a new ID from the store and existing entries stay. A null list from the store
        /// means the file could not be read.
        /// </summary>
        private void btnLoadProxies_Click(object sender, RoutedEventArgs e)
        {
            Microsoft.Win32.OpenFileDialog dlg = new Microsoft.Win32.OpenFileDialog();
            dlg.Multiselect = false;
            dlg.DefaultExt = ".xml";
            dlg.Filter = "xml documents (.xml)|*.xml";
            dlg.Title = "Select xml file";

            Nullable<bool> result = dlg.ShowDialog();

            if (result != true)
            {
                notifier1.show(notifier.nType.warning, "No File Selected", settingsNotificationTimeSec);
            }
            else
            {
                proxy p = new proxy();
                List<iProxy> proxies = p.getProxiesList(dlg.FileName);

                if (proxies == null)
                {
                    notifier1.show(notifier.nType.error, "Fail Loading Proxies", settingsNotificationTimeSec);
                }
                else
                {
                    foreach (iProxy ip in proxies)
                    {
                        addNewProxy(ip.name, ip.url);
                    }

                    notifier1.show(notifier.nType.ok, "Proxies Loaded", settingsNotificationTimeSec);
                }
            }
        }

        /// <summary>
        /// After confirmation, the store writes a fresh list file and the combo box is cleared and
        /// refilled from it.
        /// </summary>
        private void btnClearProxies_Click(object sender, RoutedEventArgs e)
        {
            MessageBoxResult result = System.Windows.MessageBox.Show("Are you sure?", "Clear Proxies", MessageBoxButton.YesNo, MessageBoxImage.Question);

            if (result != MessageBoxResult.Yes)
            {
                notifier1.show(notifier.nType.warning, "Canceled", settingsNotificationTimeSec);
            }
            else
            {
                proxy p = new proxy();
                p.createNewFile();

                loadProxyListAndClearComboBox();

                notifier1.show(notifier.nType.ok, "Proxies Cleared", settingsNotificationTimeSec);
            }
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void btnCheckMyProxy_Click(object sender, RoutedEventArgs e)
        {
            general.navigateToURLWebPage(checkProxyPage);
        }

        private void showAbout()
        {
            AboutIEPS about = new AboutIEPS();
            about.Owner = this;
            about.ShowDialog();
        }

        private void btnAbout_Click(object sender, RoutedEventArgs e)
        {
            showAbout();
        }

        /// <summary>
        /// Hides the WinForms tray icon so it leaves the tray when the window closes.
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            notifyIcon.Visible = false;
        }

        /// <summary>
        /// Values are milliseconds, used directly as the animation duration by ToggleControlFadeTT.
        /// </summary>
        internal enum TransitionSpeed
        {
            Instant = 0,
            Fast = 100,
            Normal = 200,
            Slow = 500
        }
    }
}

using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;

namespace IEProxySwitch.adMng
{
    /// <summary>
    /// Shows the downloaded ad image at the given size; a click opens its link.
    /// </summary>
    public partial class adControl : Window
    {
        private string link;

        public adControl(string imagePath, string link, int height, int width)
        {
            InitializeComponent();

            this.link = link;

            BitmapImage bi = new BitmapImage();
            bi.BeginInit();
            bi.UriSource = new Uri(imagePath, UriKind.Absolute);
            // Loaded at once, so the temp file is not kept open.
            bi.CacheOption = BitmapCacheOption.OnLoad;
            bi.EndInit();

            imgAd.Source = bi;
            imgAd.Width = width;
            imgAd.Height = height;
        }

        private void imgAd_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            general.navigateToURLWebPage(link);
        }
    }
}

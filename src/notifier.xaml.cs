/*
 * A banner control that shows a message in one of four colour and icon styles. It fades in over
 * one second each time it turns visible, and hides again when a timer runs out or its close image
 * is clicked. show first calls close to end any banner still up, then restyles, restarts the timer
 * and sets Visible. The timer raises Elapsed on a pool thread, so close hides the control through
 * the Dispatcher.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Media;
using System.Timers;

namespace IEProxySwitch
{
    /// <summary>
    /// Interaction logic for notifier.xaml
    /// </summary>
    public partial class notifier : UserControl
    {
        /// <summary>
        /// Each value picks the border, background, text colour and icon in show.
        /// </summary>
        public enum nType {warning,error,into,ok}

        System.Timers.Timer timer = new System.Timers.Timer();
        public notifier()
        {
           
            InitializeComponent();
            IsVisibleChanged += new System.Windows.DependencyPropertyChangedEventHandler(UControl_IsVisibleChanged);
            timer.Elapsed += new ElapsedEventHandler(OnTimerElapsed);
        }

        

        public void show(nType _type,String message,int secTime) 
        {
            timer.Enabled = true;
            // secTime 3 gives 4000 ms, of which the first 1000 ms is the fade-in.
            timer.Interval = 1000+secTime * 1000;
            // Stopping the timer here keeps an earlier banner's countdown from closing this one.
            // Hiding first makes the later switch to Visible raise IsVisibleChanged again, so the
            // fade reruns.
            close();

            lbnot.Content = message;
            

            BrushConverter bc = new BrushConverter();

            Uri path = new Uri(@"/IEProxySwitch;component/Images/yes.png", UriKind.Relative);
            switch (_type) {
                case nType.error:
                    border.BorderBrush = (Brush)bc.ConvertFrom("#E77D7B");
                    border.Background = (Brush)bc.ConvertFrom("#FFE7E7");

                    path =new Uri(@"/IEProxySwitch;component/Images/exclamation1.png", UriKind.Relative);
                    imgNot.Source = new System.Windows.Media.Imaging.BitmapImage(path);

                    lbnot.Foreground = (Brush)bc.ConvertFrom("#AD5E5C");
                    break;
                case nType.into:
                    border.BorderBrush = (Brush)bc.ConvertFrom("#7BA6D6");
                    border.Background = (Brush)bc.ConvertFrom("#E7F3FF");
                    path =new Uri(@"/IEProxySwitch;component/Images/inf.png", UriKind.Relative);
                    imgNot.Source = new System.Windows.Media.Imaging.BitmapImage(path);

                    lbnot.Foreground = (Brush)bc.ConvertFrom("#5C7CA0");
                    break;
                case nType.warning:
                    border.BorderBrush = (Brush)bc.ConvertFrom("#ffd324");
                    border.Background = (Brush)bc.ConvertFrom("#fff6bf");
                    path =new Uri(@"/IEProxySwitch;component/Images/alert.png", UriKind.Relative);
                    imgNot.Source = new System.Windows.Media.Imaging.BitmapImage(path);

                    lbnot.Foreground = (Brush)bc.ConvertFrom("#BF9E1B");
                    break;
                case nType.ok:
                    border.BorderBrush = (Brush)bc.ConvertFrom("#8CD76B");
                    border.Background = (Brush)bc.ConvertFrom("#E7FFD6");

                    path =new Uri(@"/IEProxySwitch;component/Images/yes.png", UriKind.Relative);
                    imgNot.Source = new System.Windows.Media.Imaging.BitmapImage(path);

                    lbnot.Foreground = (Brush)bc.ConvertFrom("#69A150");
                    break;
            }
            // Start begins the countdown afresh after close stopped it.
            timer.Start();

            Visibility = Visibility.Visible;
        }

        void hideOnUIThread()
        {
                Visibility = Visibility.Hidden;
            }

        public void close() 
        {
            // Invoke blocks until the hide runs on the UI thread; close is reached from the
            // timer's pool thread as well as from the UI.
            Dispatcher.Invoke(new Action(hideOnUIThread));
                timer.Stop();
                
            
        }

        void OnTimerElapsed(object source, ElapsedEventArgs e) 
        {
            close();
        }

        private void UControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {

            // Any visibility change that leaves the control Visible starts a fresh 0-to-1 opacity
            // animation over 1000 ms, so the banner fades in from transparent each time.
            if (Visibility == Visibility.Visible)
            {
                Storyboard storyboard = new Storyboard();

                var animation = new DoubleAnimation();
                animation.From = 0;
                animation.To = 1;
                animation.Duration = new Duration(TimeSpan.FromMilliseconds(1000));

                storyboard.Children.Add(animation);


                Storyboard.SetTargetProperty(animation, new PropertyPath(UIElement.OpacityProperty));
                Storyboard.SetTarget(animation, this);

                // sb_Completed is empty, so nothing follows the fade.
                storyboard.Completed += sb_Completed;

                storyboard.Begin();
            }
        }

        /// <summary>
        /// Swaps in the hover image of the close button; MouseLeave restores the normal one.
        /// </summary>
        private void btnCLose_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            Uri path = new Uri(@"/IEProxySwitch;component/Images/xHover.bmp", UriKind.Relative);
            btnCLose.Source = new System.Windows.Media.Imaging.BitmapImage(path);
        }

        private void btnCLose_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            Uri path = new Uri(@"/IEProxySwitch;component/Images/xReg.bmp", UriKind.Relative);
            btnCLose.Source = new System.Windows.Media.Imaging.BitmapImage(path);

        }

        /// <summary>
        /// Clicking the close image ends the banner at once and stops its timer.
        /// </summary>
        private void btnCLose_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            close();
        }

        #region animations completions
        private void sb_Completed(object sender, EventArgs e)
        {
          
        }

        #endregion
    }
}

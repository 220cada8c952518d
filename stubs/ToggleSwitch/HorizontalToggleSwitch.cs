// Stand-in for the ToggleSwitch library, which no registry serves: only what MainWindow uses of
// HorizontalToggleSwitch (IsChecked, Checked, Unchecked, CheckedContent, UncheckedContent).
using System.Windows;
using System.Windows.Controls;

namespace ToggleSwitch
{
    /// <summary>
    /// A button that toggles IsChecked on each click and shows CheckedContent or UncheckedContent.
    /// Checked and Unchecked are raised whenever IsChecked changes, from a click or from code.
    /// </summary>
    public class HorizontalToggleSwitch : Button
    {
        public static readonly DependencyProperty IsCheckedProperty = DependencyProperty.Register(
            "IsChecked", typeof(bool), typeof(HorizontalToggleSwitch), new PropertyMetadata(false, onIsCheckedChanged));

        public static readonly DependencyProperty CheckedContentProperty = DependencyProperty.Register(
            "CheckedContent", typeof(object), typeof(HorizontalToggleSwitch), new PropertyMetadata(null, onContentChanged));

        public static readonly DependencyProperty UncheckedContentProperty = DependencyProperty.Register(
            "UncheckedContent", typeof(object), typeof(HorizontalToggleSwitch), new PropertyMetadata(null, onContentChanged));

        public static readonly RoutedEvent CheckedEvent = EventManager.RegisterRoutedEvent(
            "Checked", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(HorizontalToggleSwitch));

        public static readonly RoutedEvent UncheckedEvent = EventManager.RegisterRoutedEvent(
            "Unchecked", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(HorizontalToggleSwitch));

        public bool IsChecked
        {
            get { return (bool)GetValue(IsCheckedProperty); }
            set { SetValue(IsCheckedProperty, value); }
        }

        public object CheckedContent
        {
            get { return GetValue(CheckedContentProperty); }
            set { SetValue(CheckedContentProperty, value); }
        }

        public object UncheckedContent
        {
            get { return GetValue(UncheckedContentProperty); }
            set { SetValue(UncheckedContentProperty, value); }
        }

        public event RoutedEventHandler Checked
        {
            add { AddHandler(CheckedEvent, value); }
            remove { RemoveHandler(CheckedEvent, value); }
        }

        public event RoutedEventHandler Unchecked
        {
            add { AddHandler(UncheckedEvent, value); }
            remove { RemoveHandler(UncheckedEvent, value); }
        }

        protected override void OnClick()
        {
            IsChecked = !IsChecked;
            base.OnClick();
        }

        private static void onIsCheckedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            HorizontalToggleSwitch s = (HorizontalToggleSwitch)d;
            s.showContent();
            s.RaiseEvent(new RoutedEventArgs((bool)e.NewValue ? CheckedEvent : UncheckedEvent, s));
        }

        private static void onContentChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((HorizontalToggleSwitch)d).showContent();
        }

        private void showContent()
        {
            Content = IsChecked ? CheckedContent : UncheckedContent;
        }
    }
}

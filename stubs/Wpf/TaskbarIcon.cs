// Stand-in for Hardcodet.Wpf.TaskbarNotification (the WPF tray icon library), which can't be had here.
// It holds only the members the program calls, and hands the tray icon and its balloon tips on to
// Windows Forms' NotifyIcon; custom balloons are shown in a WPF Popup at the bottom of the work area.
using System;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Threading;
using Forms = System.Windows.Forms;

namespace Hardcodet.Wpf.TaskbarNotification
{
    public enum BalloonIcon
    {
        None,
        Info,
        Warning,
        Error
    }

    public class TaskbarIcon : FrameworkElement, IDisposable
    {
        /// <summary>
        /// Set on a custom balloon so that the balloon can find the icon that shows it.
        /// </summary>
        public static readonly DependencyProperty ParentTaskbarIconProperty =
            DependencyProperty.RegisterAttached("ParentTaskbarIcon", typeof(TaskbarIcon), typeof(TaskbarIcon),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.Inherits));

        private readonly Forms.NotifyIcon notifyIcon = new Forms.NotifyIcon();
        private Popup customBalloon;
        private readonly DispatcherTimer balloonCloseTimer = new DispatcherTimer();

        /// <summary>
        /// Raised when the tray icon is double-clicked.
        /// </summary>
        public event RoutedEventHandler TrayMouseDoubleClick;

        static TaskbarIcon()
        {
            VisibilityProperty.OverrideMetadata(typeof(TaskbarIcon), new FrameworkPropertyMetadata(Visibility.Visible,
                (d, e) => ((TaskbarIcon)d).notifyIcon.Visible = (Visibility)e.NewValue == Visibility.Visible));
        }

        public TaskbarIcon()
        {
            notifyIcon.Icon = System.Drawing.SystemIcons.Application;
            notifyIcon.Text = "MIDALIN AntiTrack";
            notifyIcon.Visible = true;
            balloonCloseTimer.Tick += (s, e) => CloseBalloon();
            notifyIcon.DoubleClick += (s, e) => TrayMouseDoubleClick?.Invoke(this, new RoutedEventArgs());
        }

        /// <summary>
        /// Shows a balloon tip over the tray icon; <paramref name="type"/> names the kind of message for the caller.
        /// </summary>
        public void ShowBalloonTip(string title, string message, string type, BalloonIcon symbol)
        {
            notifyIcon.BalloonTipTitle = title;
            notifyIcon.BalloonTipText = message;
            notifyIcon.BalloonTipIcon = symbol == BalloonIcon.Info ? Forms.ToolTipIcon.Info
                : symbol == BalloonIcon.Warning ? Forms.ToolTipIcon.Warning
                : symbol == BalloonIcon.Error ? Forms.ToolTipIcon.Error : Forms.ToolTipIcon.None;
            notifyIcon.Tag = type;
            notifyIcon.ShowBalloonTip(10000);
        }

        /// <summary>
        /// Hides a balloon tip that is showing: the tray drops it when the icon is hidden and shown again.
        /// </summary>
        public void HideBalloonTip()
        {
            if (!notifyIcon.Visible)
                return;
            notifyIcon.Visible = false;
            notifyIcon.Visible = true;
        }

        /// <summary>
        /// Shows a WPF element as a balloon at the bottom right of the work area; it closes after
        /// <paramref name="timeout"/> milliseconds, or stays until closed when null.
        /// </summary>
        public void ShowCustomBalloon(UIElement balloon, PopupAnimation animation, int? timeout)
        {
            CloseBalloon();
            customBalloon = new Popup
            {
                AllowsTransparency = true,
                PopupAnimation = animation,
                Placement = PlacementMode.AbsolutePoint,
                StaysOpen = true,
                Child = balloon
            };
            balloon.SetValue(ParentTaskbarIconProperty, this);
            customBalloon.Opened += (s, e) => customBalloon.HorizontalOffset = SystemParameters.WorkArea.Right - balloon.RenderSize.Width;
            customBalloon.IsOpen = true;
            balloonCloseTimer.Tag = timeout;
            ResetBalloonCloseTimer();
        }

        /// <summary>
        /// Keeps the custom balloon open until it is closed.
        /// </summary>
        public void ResetBalloonCloseTimerToInfinite()
        {
            balloonCloseTimer.Stop();
        }

        /// <summary>
        /// Starts the custom balloon's timeout again.
        /// </summary>
        public void ResetBalloonCloseTimer()
        {
            balloonCloseTimer.Stop();
            int? timeout = balloonCloseTimer.Tag as int?;
            if (customBalloon == null || timeout == null)
                return;
            balloonCloseTimer.Interval = TimeSpan.FromMilliseconds(timeout.Value);
            balloonCloseTimer.Start();
        }

        public void CloseBalloon()
        {
            balloonCloseTimer.Stop();
            if (customBalloon == null)
                return;
            customBalloon.IsOpen = false;
            customBalloon.Child?.ClearValue(ParentTaskbarIconProperty);
            customBalloon.Child = null;
            customBalloon = null;
        }

        /// <summary>
        /// The icon that shows the balloon holding <paramref name="element"/>, or null.
        /// </summary>
        public static TaskbarIcon GetParentTaskbarIcon(DependencyObject element)
        {
            for (DependencyObject current = element; current != null;
                 current = LogicalTreeHelper.GetParent(current) ?? (current is Visual ? VisualTreeHelper.GetParent(current) : null))
            {
                TaskbarIcon icon = (TaskbarIcon)current.GetValue(ParentTaskbarIconProperty);
                if (icon != null)
                    return icon;
            }
            return null;
        }

        public void Dispose()
        {
            CloseBalloon();
            notifyIcon.Visible = false;
            notifyIcon.Dispose();
        }
    }
}

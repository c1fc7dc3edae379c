/*
 * Builds the content of a taskbar balloon that reports a tracking attempt. Its buttons close the
 * balloon and then hand control back to the host through two Action callbacks. The constructors
 * store the blocked flag, the count and the message texts, set the control as its own data
 * context, and only then build the XAML, so bindings read values that are already assigned.
 * Hovering freezes the balloon's auto-close timer and leaving restarts it, while loading moves the
 * hosting popup down against the bottom of the work area. Every handler logs and swallows its own
 * exceptions.
 */
using Hardcodet.Wpf.TaskbarNotification;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

using MileZa.ModelHelper;
using MileZa.Views;
using MileZa.Models;

namespace MileZa.CustomControl
{
    public partial class TrackingAttemptNotification : UserControl
    {
        #region property
        /// <summary>
        /// Set by the host after construction; while they are still null, the commands skip them
        /// through ?.Invoke.
        /// </summary>
        public Action OpenSettingView;
        public Action OpenReportsTrackingHistory;
        public ICommand OpenSettingViewCommand
        {
            get
            {
                // A new command is built on each read. It closes the balloon first and only then
                // invokes the callback, so the view it opens appears after the notification is
                // gone.
                return new DelegateCommand()
                {
                    CommandAction = () =>
                    {
                        ButtonClose_Click(null, null);
                        OpenSettingView?.Invoke();
                    }
                };
            }
        }

        public ICommand OpenReportsTrackingHistoryCommand
        {
            get
            {
                return new DelegateCommand()
                {
                    CommandAction = () =>
                    {
                        ButtonClose_Click(null, null);
                        OpenReportsTrackingHistory?.Invoke();
                    }
                };
            }
        }

        /// <summary>
        /// These properties raise no change notification, so values changed after
        /// InitializeComponent do not reach bound elements.
        /// </summary>
        public bool IsBlocked { get; set; }

        private MIDALINDashboard dashboard;

        private int _trackingAttempt;
        public int TrackingAttemptCount
        {
            get { return _trackingAttempt; }
            set { _trackingAttempt = value; }
        }

        private String _message;
        public string Message
        {
            get { return this._message; }
            set { this._message = value; }
        }

        private string _message1;
        public string Message1
        {
            get { return this._message1; }
            set { this._message1 = value; }
        }

        private string _message2;
        public string Message2
        {
            get { return this._message2; }
            set { this._message2 = value; }
        }

        #endregion
        public TrackingAttemptNotification(bool isBlocked, int trackingAttemptCount, string message)
        {
            try
            {
                this.IsBlocked = isBlocked;
                this.TrackingAttemptCount = trackingAttemptCount;
                this.Message2 = message;
                DataContext = this;
                InitializeComponent();
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "TrackingAttemptNotification");
            }
        }

        public TrackingAttemptNotification(bool isBlocked, string message1, int trackingAttemptCount, string message2)
        {
            try
            {
                this.IsBlocked = isBlocked;
                this.TrackingAttemptCount = trackingAttemptCount;
                this.Message1 = message1;
                // Message keeps the raw second text, and Message2 is then assigned in one of two
                // branches chosen by the main window's language setting.
                this.Message = message2;
                this.dashboard = Application.Current.MainWindow as MIDALINDashboard;
                if (this.dashboard.AvLanguage == (int)MIDALINLanguages.ChineseTraditional)
                    this.Message2 = message2;
                else
                    this.Message2 = this.Message;

                DataContext = this;
                InitializeComponent();
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "TrackingAttemptNotification-Parameterised");
            }
        }

        #region Functions

        private void Popup_MouseEnter(object sender, MouseEventArgs e)
        {
            try
            {
                // Setting the timer to infinite keeps the balloon open while the pointer is over
                // it; MouseLeave restarts the normal countdown.
                var taskbarIcon = TaskbarIcon.GetParentTaskbarIcon(this);
                taskbarIcon?.ResetBalloonCloseTimerToInfinite();
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "TrackingAttemptNotification => Popup_MouseEnter");
            }
        }

        private void Popup_MouseLeave(object sender, MouseEventArgs e)
        {
            try
            {
                var taskbarIcon = TaskbarIcon.GetParentTaskbarIcon(this);
                taskbarIcon?.ResetBalloonCloseTimer();
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "TrackingAttemptNotification => Popup_MouseLeave");
            }
        }
        #endregion
        #region Events

        private void ButtonClose_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var taskbarIcon = TaskbarIcon.GetParentTaskbarIcon(this);
                taskbarIcon?.CloseBalloon();
            }
            catch (Exception ex)
            {
                // After logging, the lookup and close are tried once more; an exception from this
                // second attempt is not caught here.
                Helper.WriteLogEntries(ex, "TrackingAttemptNotification => ButtonClose_Click");
                var taskbarIcon = TaskbarIcon.GetParentTaskbarIcon(this);
                taskbarIcon?.CloseBalloon();
            }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // An explicit cast: a parent that is not a Popup throws and is logged, while a
                // null parent skips the move.
                Popup currentPopup = (System.Windows.Controls.Primitives.Popup)this.Parent;

                if (currentPopup != null)
                {
                    // Example: a work area ending at Y=1040 and a control 200 pixels high give an
                    // offset of 840, the top position at which the control's bottom edge meets the
                    // work area's bottom edge.
                    currentPopup.VerticalOffset = SystemParameters.WorkArea.BottomRight.Y - this.RenderSize.Height;
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "TrackingAttemptNotification => UserControl_Loaded");
            }
        }

        #endregion
    }
}

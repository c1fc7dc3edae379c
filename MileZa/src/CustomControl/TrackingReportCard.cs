/*
 * Declares a lookless WPF card for one tracking-report entry. It holds a new-item flag, a blocked
 * flag, the source, script and time texts, and a copy command as dependency properties that its
 * type-keyed style binds to. The CLR properties only wrap GetValue and SetValue, so template
 * bindings and code see the same value.
 */
using MileZa.ModelHelper;
using MileZa.Models;
using System;
using System.Windows;
using System.Windows.Controls;

namespace MileZa.CustomControl
{
    public class TrackingReportCard : Control
    {
        /// <summary>
        /// Both flags default to false and the texts to String.Empty, so an unconfigured card shows
        /// no new label, an unblocked state and empty fields.
        /// </summary>
        public static readonly DependencyProperty ShowNewLabelProperty = DependencyProperty.Register("ShowNewLabel", typeof(bool), typeof(TrackingReportCard), new PropertyMetadata(false));
        public static readonly DependencyProperty IsBlockedProperty = DependencyProperty.Register("IsBlocked", typeof(bool), typeof(TrackingReportCard), new PropertyMetadata(false));
        public static readonly DependencyProperty TrackSourceProperty = DependencyProperty.Register("TrackSource", typeof(string), typeof(TrackingReportCard), new PropertyMetadata(String.Empty));
        public static readonly DependencyProperty TrackScriptProperty = DependencyProperty.Register("TrackScript", typeof(string), typeof(TrackingReportCard), new PropertyMetadata(String.Empty));
        public static readonly DependencyProperty TrackingTimeProperty = DependencyProperty.Register("TrackingTime", typeof(string), typeof(TrackingReportCard), new PropertyMetadata(String.Empty));
        /// <summary>
        /// No metadata is given, so the command defaults to null until the host binds one.
        /// </summary>
        public static DependencyProperty CopyCommandProperty = DependencyProperty.Register("CopyCommand", typeof(RelayCommand<string>), typeof(TrackingReportCard));

        static TrackingReportCard()
        {
            try
            {
                // Registers this type as its default style key during type initialization; if this
                // throws, the failure is logged and the key stays at the base Control's.
                DefaultStyleKeyProperty.OverrideMetadata(typeof(TrackingReportCard), new FrameworkPropertyMetadata(typeof(TrackingReportCard)));
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "TrackingReportCard");
            }
        }

        public bool ShowNewLabel
        {
            get { return (bool)GetValue(ShowNewLabelProperty); }
            set { SetValue(ShowNewLabelProperty, value); }
        }

        public bool IsBlocked
        {
            get { return (bool)GetValue(IsBlockedProperty); }
            set { SetValue(IsBlockedProperty, value); }
        }

        public string TrackSource
        {
            get { return (string)GetValue(TrackSourceProperty); }
            set { SetValue(TrackSourceProperty, value); }
        }

        public string TrackScript
        {
            get { return (string)GetValue(TrackScriptProperty); }
            set { SetValue(TrackScriptProperty, value); }
        }

        public string TrackingTime
        {
            get { return (string)GetValue(TrackingTimeProperty); }
            set { SetValue(TrackingTimeProperty, value); }
        }

        public RelayCommand<string> CopyCommand
        {
            get { return (RelayCommand<string>)GetValue(CopyCommandProperty); }
            set { SetValue(CopyCommandProperty, value); }
        }
    }
}

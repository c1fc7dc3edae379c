/*
 * Code-behind for a custom control that exposes three brushes and two integer progress values as
 * dependency properties so XAML can style and bind them, and loads its markup in the constructor.
 * Each CLR property only wraps GetValue and SetValue on its registered field.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using MileZa.ModelHelper;

namespace MileZa.CustomControl
{
    /// <summary>
    /// Interaction logic for CircularIndicator.xaml
    /// </summary>
    public partial class CircularIndicator
    {
        /// <summary>
        /// No metadata is given to any registration, so brushes default to null and the Int32
        /// values to 0; no change callbacks or validation run, so any integer, including a negative
        /// one, is stored as given.
        /// </summary>
        public static readonly DependencyProperty IndicatorBrushProperty =
            DependencyProperty.Register("IndicatorBrush", typeof(Brush), typeof(CircularIndicator));

        public static readonly DependencyProperty BackgroundBrushProperty =
            DependencyProperty.Register("BackgroundBrush", typeof(Brush), typeof(CircularIndicator));

        public static readonly DependencyProperty ProgressBorderBrushProperty =
           DependencyProperty.Register("ProgressBorderBrush", typeof(Brush), typeof(CircularIndicator));

        public static readonly DependencyProperty ProgressValueProperty =
            DependencyProperty.Register("ProgressValue", typeof(Int32), typeof(CircularIndicator));

        public static readonly DependencyProperty ProgressStartValueProperty =
           DependencyProperty.Register("ProgressStartValue", typeof(Int32), typeof(CircularIndicator));

        /// <summary>
        /// Bindings, styles and animations set the value through SetValue directly and bypass this
        /// setter, so logic added to these wrappers would not run for them.
        /// </summary>
        public Brush IndicatorBrush
        {
            get { return (Brush)GetValue(IndicatorBrushProperty); }
            set { SetValue(IndicatorBrushProperty, value); }
        }

        public Brush BackgroundBrush
        {
            get { return (Brush)GetValue(BackgroundBrushProperty); }
            set { SetValue(BackgroundBrushProperty, value); }
        }

        public Brush ProgressBorderBrush
        {
            get { return (Brush)GetValue(ProgressBorderBrushProperty); }
            set { SetValue(ProgressBorderBrushProperty, value); }
        }

        public Int32 ProgressValue
        {
            get { return (Int32)GetValue(ProgressValueProperty); }
            set { SetValue(ProgressValueProperty, value); }
        }

        public Int32 ProgressStartValue
        {
            get { return (Int32)GetValue(ProgressStartValueProperty); }
            set { SetValue(ProgressStartValueProperty, value); }
        }

        public CircularIndicator()
        {
            try
            {
                // A failure to load the markup is logged and swallowed, so the control is still
                // constructed, possibly without its visual content.
                InitializeComponent();
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "CircularIndicator");
            }
        }
    }
}

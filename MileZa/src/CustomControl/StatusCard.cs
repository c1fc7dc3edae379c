/*
 * Declares a lookless WPF card whose visuals come from a style keyed to this type. It exposes a
 * title, a value text, the value's font size and a vertical-menu flag as dependency properties
 * that the template can bind.
 */
using MileZa.Models;
using System;
using System.Windows;
using System.Windows.Controls;
using MileZa.ModelHelper;

namespace MileZa.CustomControl
{
    public class StatusCard : Control
    {
        public static readonly DependencyProperty TitleProperty = DependencyProperty.Register("Title", typeof(String), typeof(StatusCard), new PropertyMetadata(String.Empty));
        public static readonly DependencyProperty TitleValueProperty = DependencyProperty.Register("TitleValue", typeof(String), typeof(StatusCard), new PropertyMetadata(String.Empty));
        /// <summary>
        /// ValueSize defaults to 16 and ShowVerticalMenu to false, so a card declared with no
        /// settings renders its value at size 16 with the menu hidden.
        /// </summary>
        public static readonly DependencyProperty ValueSizeProperty = DependencyProperty.Register("ValueSize", typeof(int), typeof(StatusCard), new PropertyMetadata(16));
        public static readonly DependencyProperty ShowVerticalMenuProperty = DependencyProperty.Register("ShowVerticalMenu", typeof(bool), typeof(StatusCard), new PropertyMetadata(false));
        static StatusCard()
        {
            try
            {
                // Registers the type as its own default style key once, during type
                // initialization; an exception here is logged rather than rethrown.
                DefaultStyleKeyProperty.OverrideMetadata(typeof(StatusCard), new FrameworkPropertyMetadata(typeof(StatusCard)));
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "StatusCard");
            }
        }

        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        public string TitleValue
        {
            get { return (string)GetValue(TitleValueProperty); }
            set { SetValue(TitleValueProperty, value); }
        }
        public int ValueSize
        {
            get { return (int)GetValue(ValueSizeProperty); }
            set { SetValue(ValueSizeProperty, value); }
        }

        public bool ShowVerticalMenu
        {
            get { return (bool)GetValue(ShowVerticalMenuProperty); }
            set { SetValue(ShowVerticalMenuProperty, value); }
        }
    }
}

/*
 * Declares a lookless WPF card control. Its appearance comes entirely from a style keyed to its
 * type, and the class itself only declares data slots. Each CLR property is a thin wrapper that
 * reads and writes its registered dependency property, so bindings, styles and code all act on the
 * same value whichever route sets it. The static constructor runs once before the type is first
 * used and registers the default style key, which has to be in place before any instance is
 * templated.
 */
using MileZa.Models;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using MileZa.ModelHelper;

namespace MileZa.CustomControl
{
    public class PrivacyScoreStatusCard : Control
    {
        /// <summary>
        /// Text properties default to String.Empty rather than null, so a template that binds them
        /// shows nothing when the host leaves them unset, without needing a null fallback.
        /// </summary>
        public static readonly DependencyProperty TitleProperty = DependencyProperty.Register("Title", typeof(String), typeof(PrivacyScoreStatusCard), new PropertyMetadata(String.Empty));
        public static readonly DependencyProperty CardTypeProperty = DependencyProperty.Register("CardType", typeof(String), typeof(PrivacyScoreStatusCard), new PropertyMetadata(String.Empty));
        public static readonly DependencyProperty TitleValueProperty = DependencyProperty.Register("TitleValue", typeof(String), typeof(PrivacyScoreStatusCard), new PropertyMetadata(String.Empty));
        /// <summary>
        /// The brush and the icon template default to null, which leaves the style to supply a
        /// fallback or draw nothing.
        /// </summary>
        public static readonly DependencyProperty TitleValueBrushProperty = DependencyProperty.Register("TitleValueBrush", typeof(Brush), typeof(PrivacyScoreStatusCard), new PropertyMetadata(null));
        public static readonly DependencyProperty SubTextProperty = DependencyProperty.Register("SubText", typeof(String), typeof(PrivacyScoreStatusCard), new PropertyMetadata(String.Empty));
        public static readonly DependencyProperty IconTemplateProperty = DependencyProperty.Register("IconTemplate", typeof(ControlTemplate), typeof(PrivacyScoreStatusCard), new PropertyMetadata(null));
        /// <summary>
        /// Registered without metadata, so the default is null and the card raises no command until
        /// one is bound.
        /// </summary>
        public static readonly DependencyProperty ClickCommandProperty = DependencyProperty.Register("ClickCommand", typeof(RelayCommand<string>), typeof(PrivacyScoreStatusCard));

        static PrivacyScoreStatusCard()
        {
            try
            {
                // Points WPF at the style keyed by this type; without it the control resolves the
                // base Control style and shows no template. Failures are logged and swallowed so
                // that the type initializer does not throw.
                DefaultStyleKeyProperty.OverrideMetadata(typeof(PrivacyScoreStatusCard), new FrameworkPropertyMetadata(typeof(PrivacyScoreStatusCard)));
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "PrivacyScoreStatusCard");
            }
        }


        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        public string CardType
        {
            get { return (string)GetValue(CardTypeProperty); }
            set { SetValue(CardTypeProperty, value); }
        }

        public string TitleValue
        {
            get { return (string)GetValue(TitleValueProperty); }
            set { SetValue(TitleValueProperty, value); }
        }

        public Brush TitleValueBrush
        {
            get { return (Brush)GetValue(TitleValueBrushProperty); }
            set { SetValue(TitleValueBrushProperty, value); }
        }


        public string SubText
        {
            get { return (string)GetValue(SubTextProperty); }
            set { SetValue(SubTextProperty, value); }
        }

        public ControlTemplate IconTemplate
        {
            get { return (ControlTemplate)GetValue(IconTemplateProperty); }
            set { SetValue(IconTemplateProperty, value); }
        }

        public RelayCommand<string> ClickCommand
        {
            get { return (RelayCommand<string>)GetValue(ClickCommandProperty); }
            set { SetValue(ClickCommandProperty, value); }
        }
    }
}

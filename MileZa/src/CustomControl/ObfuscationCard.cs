/*
 * Holds a browser card's state in dependency properties and leaves all visuals to a template found
 * through the default style key. Callers or bindings set the installed flag, name, version, icon
 * and protection state. They also pair a command with the model it should receive, so the template
 * can run the toggle with no code in the control.
 */
using FontAwesome.WPF;
using System;
using System.Windows;
using MileZa.Models;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;


using MileZa.ModelHelper;

namespace MileZa.CustomControl
{
    /// <summary>
    /// Card for one browser, showing whether it is installed, its name, version, icon and
    /// protection state, plus a command to toggle protection. Every value is a dependency property
    /// so the control's template and bindings can drive it.
    /// </summary>
    public class ObfuscationCard : Control
    {
        /// <summary>
        /// Both flags start false, so an unset card shows as not installed and unprotected.
        /// </summary>
        public static readonly DependencyProperty BrowserInstalledProperty = DependencyProperty.Register("BrowserInstalled", typeof(bool), typeof(ObfuscationCard), new PropertyMetadata(false));
        public static readonly DependencyProperty IsProtectedProperty = DependencyProperty.Register("IsProtected", typeof(bool), typeof(ObfuscationCard), new PropertyMetadata(false));

        /// <summary>
        /// Name and version default to an empty string, not null.
        /// </summary>
        public static readonly DependencyProperty BrowserNameProperty = DependencyProperty.Register("BrowserName", typeof(string), typeof(ObfuscationCard), new PropertyMetadata(String.Empty));
        public static readonly DependencyProperty BrowserVersionProperty = DependencyProperty.Register("BrowserVersion", typeof(string), typeof(ObfuscationCard), new PropertyMetadata(String.Empty));
        /// <summary>
        /// The default is FontAwesomeIcon.None, so no glyph appears until an icon is set.
        /// </summary>
        public static readonly DependencyProperty BrowserIconProperty = DependencyProperty.Register("BrowserIcon", typeof(FontAwesomeIcon), typeof(ObfuscationCard), new PropertyMetadata(FontAwesomeIcon.None));
        /// <summary>
        /// Registered without metadata, so the command stays null until a binding or caller sets
        /// it.
        /// </summary>
        public static DependencyProperty ToggleObfuscationCommandProperty = DependencyProperty.Register("ToggleObfuscationCommand", typeof(RelayCommand<ObfuscationCardModel>), typeof(ObfuscationCard));
        /// <summary>
        /// The command and its parameter are separate properties, so the template must bind both;
        /// the command gets null until a model is assigned.
        /// </summary>
        public static readonly DependencyProperty ToggleObfuscationParameterProperty = DependencyProperty.Register("ToggleObfuscationParameter", typeof(ObfuscationCardModel), typeof(ObfuscationCard), new PropertyMetadata(null));

        /// <summary>
        /// Runs once for the type before first use. It overrides the default style key so WPF looks
        /// for a style keyed to this type rather than to Control, which is where the card gets its
        /// template.
        /// </summary>
        static ObfuscationCard()
        {
            try
            {
                DefaultStyleKeyProperty.OverrideMetadata(typeof(ObfuscationCard), new FrameworkPropertyMetadata(typeof(ObfuscationCard)));
            }
            catch (Exception ex)
            {
                // The exception is logged and swallowed, so a failure here does not surface as a
                // type initializer error.
                Helper.WriteLogEntries(ex, "ObfuscationCard");
            }
        }

        /// <summary>
        /// These wrappers only forward to GetValue and SetValue, and XAML bindings and styles set
        /// the dependency properties directly, so logic added here would be skipped.
        /// </summary>
        public bool BrowserInstalled
        {
            get { return (bool)GetValue(BrowserInstalledProperty); }
            set { SetValue(BrowserInstalledProperty, value); }
        }

        public bool IsProtected
        {
            get { return (bool)GetValue(IsProtectedProperty); }
            set { SetValue(IsProtectedProperty, value); }
        }

        public string BrowserName
        {
            get { return (string)GetValue(BrowserNameProperty); }
            set { SetValue(BrowserNameProperty, value); }
        }

        public string BrowserVersion
        {
            get { return (string)GetValue(BrowserVersionProperty); }
            set { SetValue(BrowserVersionProperty, value); }
        }

        public FontAwesomeIcon BrowserIcon
        {
            get { return (FontAwesomeIcon)GetValue(BrowserIconProperty); }
            set { SetValue(BrowserIconProperty, value); }
        }

        public RelayCommand<ObfuscationCardModel> ToggleObfuscationCommand
        {
            // The cast returns null while nothing has set the command.
            get { return (RelayCommand<ObfuscationCardModel>)GetValue(ToggleObfuscationCommandProperty); }
            set { SetValue(ToggleObfuscationCommandProperty, value); }
        }

        public ObfuscationCardModel ToggleObfuscationParameter
        {
            get { return (ObfuscationCardModel)GetValue(ToggleObfuscationParameterProperty); }
            set { SetValue(ToggleObfuscationParameterProperty, value); }
        }
    }
}

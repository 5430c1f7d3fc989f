/*
 * Confirmation content for the dialog host: a localized title, a confirm and a cancel button, and
 * a fixed height of 62. It has no data context or state, so its only answer is which button the
 * host reports as pressed.
 */
using System.Windows;
using System.Windows.Controls;

namespace ObvaTia.Views.Dialogs
{
    /// <summary>
    /// Asks before the built-in keymap is written back to the keyboard.
    /// </summary>
    public partial class ResetKeyboardConfigDialog : UserControl, IDialogContent
    {
        public string Title => Application.Current.Resources["repair"] as string;

        public double DialogHeight => 62;

        public string ButtonLeftName => Application.Current.Resources["confirm"] as string;

        public Visibility ButtonLeftVisibility => Visibility.Visible;

        public string ButtonRightName => Application.Current.Resources["cancel"] as string;

        public Visibility ButtonRightVisibility => Visibility.Visible;

        public ResetKeyboardConfigDialog()
        {
            InitializeComponent();
        }
    }
}

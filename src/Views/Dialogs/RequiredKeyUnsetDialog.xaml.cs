/*
 * Shows an error dialog listing keycodes that must be set but are not. The IDialogContent members
 * give the host a title, height and one visible confirm button. The constructor joins the keycodes
 * into the localized prompt.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using ObvaTia.Data;

namespace ObvaTia.Views.Dialogs
{
    /// <summary>
    /// RequiredKeyUnsetDialog.xaml 的交互逻辑
    /// </summary>
    public partial class RequiredKeyUnsetDialog : UserControl, IDialogContent
    {
        #region IDialogContent

        public string Title => Application.Current.Resources["error"] as string;

        public double DialogHeight => 62;

        public string ButtonLeftName => Application.Current.Resources["confirm"] as string;

        public Visibility ButtonLeftVisibility => Visibility.Visible;

        public string ButtonRightName => string.Empty;

        public Visibility ButtonRightVisibility => Visibility.Collapsed;

        #endregion

        public RequiredKeyUnsetDialog(IList<Keycode> keycodes)
        {
            InitializeComponent();

            // The list must hold at least one keycode, because an empty list throws here at index
            // 0; [A, B, C] becomes "A, B, C".
            string keys = keycodes[0].ToString();
            for (int i = 1; i < keycodes.Count; i++)
            {
                keys = keys + ", " + keycodes[i].ToString();
            }
            // The prompt resource is used as a format string with a {0} slot. If it is missing,
            // the cast gives null and string.Format throws.
            PromptTextBlock.Text = string.Format(Application.Current.Resources["required_key_unset_prompt"] as string, keys);
        }
    }
}

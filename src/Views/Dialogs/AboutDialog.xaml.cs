/*
 * Dialog content for the About box: a localized title, a fixed height of 84 and only the left
 * confirm button, since the right one is collapsed and has an empty name; the shown text comes
 * from AboutDialogViewModel.
 */
using System.Windows;
using System.Windows.Controls;

namespace ObvaTia.Views.Dialogs
{
    /// <summary>
    /// Shows the version, commit, author and copyright.
    /// </summary>
    public partial class AboutDialog : UserControl, IDialogContent
    {
        public string Title => Application.Current.Resources["about"] as string;

        public double DialogHeight => 84;

        public string ButtonLeftName => Application.Current.Resources["confirm"] as string;

        public Visibility ButtonLeftVisibility => Visibility.Visible;

        public string ButtonRightName => string.Empty;

        public Visibility ButtonRightVisibility => Visibility.Collapsed;

        public AboutDialog()
        {
            InitializeComponent();
            DataContext = new AboutDialogViewModel();
        }
    }
}

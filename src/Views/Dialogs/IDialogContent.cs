using System.Windows;

namespace ObvaTia.Views.Dialogs
{
    /// <summary>
    /// What a dialog's content tells UiHelper: its title, content height and buttons.
    /// </summary>
    public interface IDialogContent
    {
        string Title { get; }

        double DialogHeight { get; }

        string ButtonLeftName { get; }

        Visibility ButtonLeftVisibility { get; }

        string ButtonRightName { get; }

        Visibility ButtonRightVisibility { get; }
    }
}

// Stand-in for the WPF-UI control library: the dialog contract.
using System.Threading.Tasks;

namespace Wpf.Ui.Controls.Interfaces
{
    public interface IDialogControl
    {
        /// <summary>
        /// The button that closed the dialog.
        /// </summary>
        enum ButtonPressed
        {
            None,
            Left,
            Right
        }

        Task<ButtonPressed> ShowAndWaitAsync(bool hideOnClick);

        void Hide();
    }
}

/*
 * Shows modal dialogs through one shared WPF UI dialog control on the UI dispatcher. Startup code
 * hands over the dispatcher and the dialog control through the setters, and each is guarded by its
 * own lock. ShowDialogAsync then fills the control with any content, takes the title, buttons and
 * height from it when it implements IDialogContent, and returns the button that was pressed.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Threading;
using ObvaTia.Views.Dialogs;
using Wpf.Ui.Controls;
using Wpf.Ui.Controls.Interfaces;

namespace ObvaTia.Helpers
{
    public class UiHelper
    {
        private static readonly object locker = new object();
        private static UiHelper instance;

        private readonly object dispatcherLocker = new object();
        private readonly object dialogLocker = new object();

        private Dispatcher dispatcher = null;
        private Dialog dialogControl = null;

        public static UiHelper Instance
        {
            get
            {
                lock (locker)
                {
                    if (instance == null)
                    {
                        instance = new UiHelper();
                    }
                    return instance;                    
                }
            }
        }    

        public Dispatcher GetDispatcher()
        {
            lock (dispatcherLocker)
            {
                return dispatcher;
            }
        }
        public void SetDispatcher(Dispatcher value)
        {
            lock (dispatcherLocker)
            {
                dispatcher = value;
            }
        }

        public void SetDialogControl(Dialog value)
        {
            lock (dialogLocker)
            {
                dialogControl = value;
            }
        }

        /// <summary>
        /// Both the dispatcher and the dialog control must be set before this is called.
        /// Dispatcher.Invoke runs the async lambda on the UI thread and hands back its task, so the
        /// caller awaits the button press.
        /// </summary>
        public Task<IDialogControl.ButtonPressed> ShowDialogAsync(object content)
        {
            return GetDispatcher().Invoke(async () =>
            {
                Dialog dialog;
                lock (dialogLocker)
                {
                    dialog = dialogControl;
                }
                // The title is reset each time so a previous dialog's title does not carry over,
                // and the height defaults to 200.
                dialog.Title = string.Empty;
                dialog.Content = content;
                dialog.DialogHeight = 200;
                var dialogContent = content as IDialogContent;
                if (dialogContent != null)
                {   
                    if (!string.IsNullOrEmpty(dialogContent.Title))
                    {
                        dialog.Title = dialogContent.Title;
                    }                        
                    dialog.ButtonLeftName = dialogContent.ButtonLeftName;
                    dialog.ButtonLeftVisibility = dialogContent.ButtonLeftVisibility;
                    dialog.ButtonRightName = dialogContent.ButtonRightName;
                    dialog.ButtonRightVisibility = dialogContent.ButtonRightVisibility;
                    if (dialogContent.DialogHeight > 0)
                    {
                        // The extra height makes room for the title and buttons: content of 334
                        // with a title gives 334 + 165 = 499, and without a title it gives 334 +
                        // 145 = 479.
                        dialog.DialogHeight = dialogContent.DialogHeight + (string.IsNullOrEmpty(dialog.Title) ? 145 : 165);
                    }                        
                }                                        
                var result = await dialog.ShowAndWaitAsync(true);                
                // Hiding the control and clearing Content leaves the shared control free for the
                // next dialog.
                dialog.Hide();
                dialog.Content = null;
                return result;
            });            
        }
    }
}

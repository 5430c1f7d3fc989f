// Stand-in for the WPF-UI control library: a dialog shown as an overlay over its window, with a
// title, content and two buttons.
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Wpf.Ui.Controls.Interfaces;

namespace Wpf.Ui.Controls
{
    public class Dialog : ContentControl, IDialogControl
    {
        public static readonly DependencyProperty TitleProperty = DependencyProperty.Register(nameof(Title), typeof(string), typeof(Dialog));
        public static readonly DependencyProperty DialogHeightProperty = DependencyProperty.Register(nameof(DialogHeight), typeof(double), typeof(Dialog), new PropertyMetadata(200.0));
        public static readonly DependencyProperty ButtonLeftNameProperty = DependencyProperty.Register(nameof(ButtonLeftName), typeof(string), typeof(Dialog));
        public static readonly DependencyProperty ButtonLeftVisibilityProperty = DependencyProperty.Register(nameof(ButtonLeftVisibility), typeof(Visibility), typeof(Dialog));
        public static readonly DependencyProperty ButtonRightNameProperty = DependencyProperty.Register(nameof(ButtonRightName), typeof(string), typeof(Dialog));
        public static readonly DependencyProperty ButtonRightVisibilityProperty = DependencyProperty.Register(nameof(ButtonRightVisibility), typeof(Visibility), typeof(Dialog));

        private TaskCompletionSource<IDialogControl.ButtonPressed> pressed;
        private bool hideOnClick;

        static Dialog()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(Dialog), new FrameworkPropertyMetadata(typeof(Dialog)));
        }

        public Dialog()
        {
            Visibility = Visibility.Collapsed;
        }

        public string Title
        {
            get => (string)GetValue(TitleProperty);
            set => SetValue(TitleProperty, value);
        }

        public double DialogHeight
        {
            get => (double)GetValue(DialogHeightProperty);
            set => SetValue(DialogHeightProperty, value);
        }

        public string ButtonLeftName
        {
            get => (string)GetValue(ButtonLeftNameProperty);
            set => SetValue(ButtonLeftNameProperty, value);
        }

        public Visibility ButtonLeftVisibility
        {
            get => (Visibility)GetValue(ButtonLeftVisibilityProperty);
            set => SetValue(ButtonLeftVisibilityProperty, value);
        }

        public string ButtonRightName
        {
            get => (string)GetValue(ButtonRightNameProperty);
            set => SetValue(ButtonRightNameProperty, value);
        }

        public Visibility ButtonRightVisibility
        {
            get => (Visibility)GetValue(ButtonRightVisibilityProperty);
            set => SetValue(ButtonRightVisibilityProperty, value);
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            if (GetTemplateChild("PART_ButtonLeft") is System.Windows.Controls.Button left)
            {
                left.Click += (s, e) => Press(IDialogControl.ButtonPressed.Left);
            }
            if (GetTemplateChild("PART_ButtonRight") is System.Windows.Controls.Button right)
            {
                right.Click += (s, e) => Press(IDialogControl.ButtonPressed.Right);
            }
        }

        /// <summary>
        /// Shows the overlay; the task completes with the button that is clicked.
        /// </summary>
        public Task<IDialogControl.ButtonPressed> ShowAndWaitAsync(bool hideOnClick)
        {
            pressed?.TrySetResult(IDialogControl.ButtonPressed.None);
            pressed = new TaskCompletionSource<IDialogControl.ButtonPressed>();
            this.hideOnClick = hideOnClick;
            Visibility = Visibility.Visible;
            return pressed.Task;
        }

        public void Hide()
        {
            Visibility = Visibility.Collapsed;
        }

        private void Press(IDialogControl.ButtonPressed button)
        {
            if (hideOnClick)
            {
                Hide();
            }
            pressed?.TrySetResult(button);
        }
    }
}

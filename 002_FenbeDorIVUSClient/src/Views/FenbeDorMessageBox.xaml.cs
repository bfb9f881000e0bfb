/*
 * A modal message dialog showing a title and a body text; its single button closes it. ShowMessage
 * builds a new dialog on every call and blocks until it is closed.
 */
using System.Windows;
using System.Windows.Controls;

namespace FenbeDor.IVUS.Client.Views
{
    /// <summary>
    /// FenbeDorMessageBox.xaml 的交互逻辑
    /// </summary>
    public partial class FenbeDorMessageBox : Window
    {
        public FenbeDorMessageBox()
        {
            InitializeComponent();
        }

        public static void ShowMessage(string title,string message,object owner=null)
        {
            var messageBox = new FenbeDorMessageBox();
            messageBox.TBTitle.Text = title;
            messageBox.TBContent.Text = message;

            // With an owner, the element's parent window becomes the dialog's owner and the dialog
            // is centred over it; without one, WPF's default placement applies.
            if (owner != null)
            {
                var win=Window.GetWindow(owner as FrameworkElement);
                messageBox.Owner = win;
                messageBox.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            }
            messageBox.ShowDialog();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}

/*
 * A single shared toast window, shown through the static Show. It hides after a one-second timer
 * has ticked three times, or as soon as the mouse is pressed on it. Hiding closes the window and
 * sets the static Instance to null, so each later Show first builds a new window.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

namespace FenbeDor.IVUS.Client.Views
{
    /// <summary>
    /// MessageWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MessageWindow : Window
    {
        /// <summary>
        /// The Lazy is read right away, so one window is built when the type initialises. After it
        /// is closed or shut, Show creates a new one.
        /// </summary>
        private static MessageWindow Instance = new Lazy<MessageWindow>(() =>
        {
            return new MessageWindow();
        }).Value;

        /// <summary>
        /// Counts timer ticks, and the interval is one second, so a toast stays up about three
        /// seconds.
        /// </summary>
        private int waitTime=3;
        private int tickCount;
        private DispatcherTimer timerClose;

        public MessageWindow()
        {
            InitializeComponent();
            timerClose = new DispatcherTimer{ Interval = TimeSpan.FromSeconds(1) };
            timerClose.Tick += (o, args) =>
            {
                tickCount++;
                if (tickCount >=waitTime)
                {
                    HideSelf();
                }
            };
        }

        /// <summary>
        /// If a toast is already visible, its text and icon are replaced and tickCount is reset to
        /// 0, so the three-second countdown starts again. MessageIcon.None or any unlisted value
        /// gives no image.
        /// </summary>
        public static void Show(string message, MessageIcon icon = MessageIcon.None)
        {
            if (Instance == null)
            {
                Instance = new MessageWindow();
            }
            Instance.TbxMessage.Text = message;

            Instance.Img.Source = icon switch
            {
                MessageIcon.Success => new BitmapImage(new Uri("pack://application:,,,/Resources/Images/toastmsg_icon_success.png")),
                MessageIcon.Error => new BitmapImage(new Uri("pack://application:,,,/Resources/Images/toastmsg_icon_error.png")),
                MessageIcon.Wait => new BitmapImage(new Uri("pack://application:,,,/Resources/Images/toastmsg_icon_wait.png")),
                MessageIcon.Warn => new BitmapImage(new Uri("pack://application:,,,/Resources/Images/toastmsg_icon_warn.png")),
                _ => null,
            };

            // WPF applies WindowStartupLocation only when a window is first shown, so this centres
            // newly built windows and does not move one already visible.
            MessageWindow.SetLocation();
            Instance.Show();
            Instance.tickCount = 0;
            Instance.timerClose.Start();
        }

        public static void SetLocation()
        {
            Instance.WindowStartupLocation = WindowStartupLocation.CenterScreen;
        }

      
        /// <summary>
        /// Applies only to the current instance; a window rebuilt after HideSelf or Shut has no
        /// owner.
        /// </summary>
        public static void SetOwner(Window window)
        {
            Instance.Owner = window;
        }

        /// <summary>
        /// Does nothing when no window exists; otherwise it stops the timer, closes the window and
        /// clears Instance, just as HideSelf does.
        /// </summary>
        public static void Shut()
        {
            if (Instance != null)
            {
                Instance.timerClose.Stop();
                Instance.Close();
                Instance = null;
            }
        }

        private void Window_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            HideSelf();
        }

        /// <summary>
        /// Closes and drops the shared instance, so the next Show builds a fresh window.
        /// </summary>
        private void HideSelf()
        {
            Instance.TbxMessage.Text = string.Empty;
            timerClose.Stop();
            Instance.Close();
            Instance = null;
        }
    }
}

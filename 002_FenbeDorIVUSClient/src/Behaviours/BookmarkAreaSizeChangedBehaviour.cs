/*
 * Reports the attached element's screen position and size through a bound command every time the
 * element is resized. Nothing is sent on attach; the first report comes with the first SizeChanged
 * event.
 */
using Microsoft.Xaml.Behaviors;
using System.Windows;
using System.Windows.Input;

namespace FenbeDor.IVUS.Client.Behaviours
{
    public class BookmarkAreaSizeChangedBehaviour : Behavior<FrameworkElement>
    {
        public ICommand AreaChangedCommand
        {
            get { return (ICommand)GetValue(AreaChangedCommandProperty); }
            set { SetValue(AreaChangedCommandProperty, value); }
        }

        // Using a DependencyProperty as the backing store for AreaChangedCommand.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty AreaChangedCommandProperty =
            DependencyProperty.Register("AreaChangedCommand", typeof(ICommand), typeof(BookmarkAreaSizeChangedBehaviour), new PropertyMetadata(null));

        protected override void OnAttached()
        {
            this.AssociatedObject.SizeChanged += BookmarAreaChanged;
        }

        protected override void OnDetaching()
        {
            this.AssociatedObject.SizeChanged -= BookmarAreaChanged;
        }

        private void BookmarAreaChanged(object sender, SizeChangedEventArgs e)
        {
            if (e.Source is FrameworkElement element)
            {
                Point endPoint = element.PointToScreen(new Point(0, 0));
                // Sends the screen coordinates of the element's top-left corner with its
                // ActualWidth and ActualHeight. If AreaChangedCommand is unbound the event is
                // dropped, and CanExecute is never checked.
                AreaChangedCommand?.Execute(new BookmarkData(endPoint, element.ActualWidth, element.ActualHeight));
            }
        }
    }
}

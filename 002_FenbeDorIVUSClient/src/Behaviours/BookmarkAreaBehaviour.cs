/*
 * Recomputes a bookmark area from Ratio whenever the attached element changes size, and also once
 * right on attach, so the first layout does not wait for a resize. Ratio defaults to 1.0 and
 * Target to null; both are dependency properties, so XAML can bind them.
 */
using Microsoft.Xaml.Behaviors;
using System.Windows;

namespace FenbeDor.IVUS.Client.Behaviours
{
    public partial class BookmarkAreaBehaviour : Behavior<FrameworkElement>
    {
        public static readonly DependencyProperty RatioProperty =
            DependencyProperty.Register("Ratio", typeof(double), typeof(BookmarkAreaBehaviour), new PropertyMetadata(1.0d));
        public static readonly DependencyProperty TargetProperty =
            DependencyProperty.Register("Target", typeof(FrameworkElement), typeof(BookmarkAreaBehaviour), new PropertyMetadata(null));

        public double Ratio
        {
            get { return (double)GetValue(RatioProperty); }
            set { SetValue(RatioProperty, value); }
        }

        public FrameworkElement Target
        {
            get { return (FrameworkElement)GetValue(TargetProperty); }
            set { SetValue(TargetProperty, value); }
        }


        protected override void OnAttached()
        {
            this.AssociatedObject.SizeChanged += OnElementSizeChanged;
            // The event args passed here are null. OnElementSizeChanged never reads them, so this
            // direct call acts exactly like a real resize.
            OnElementSizeChanged(AssociatedObject, null);
        }

        protected override void OnDetaching()
        {
            this.AssociatedObject.SizeChanged -= OnElementSizeChanged;
        }


        private void OnElementSizeChanged(object sender, SizeChangedEventArgs e)
        {
            CalcBookmarkAreaByRatio(Ratio);
        }
    }
}

/*
 * Keeps the attached element at a fixed aspect ratio, with Ratio meaning width over height. After
 * each resize it sets one dimension from the other's actual size.
 */
using Microsoft.Xaml.Behaviors;
using System.Windows;

namespace FenbeDor.IVUS.Client.Beviours
{
    public class FrameworkElementRatioBehaviour:Behavior<FrameworkElement>
    {
        public double Ratio { get; set; } = 1;

        public bool IsWidthFirst { get; set; } = true;

        protected override void OnAttached()
        {
            base.OnAttached();
            this.AssociatedObject.SizeChanged += OnElementSizeChanged;
        }
        protected override void OnDetaching()
        {
            base.OnDetaching();
            this.AssociatedObject.SizeChanged -= OnElementSizeChanged;
        }
        private void OnElementSizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (sender is not FrameworkElement targetElement)
                return;

            // With IsWidthFirst, height follows width: an element 300 wide with Ratio 1.5 gets
            // Height 200. Otherwise width follows height: 200 high gives Width 300.
            if (IsWidthFirst)
            {
                targetElement.Height = targetElement.ActualWidth / Ratio;
            }
            else
            {
                targetElement.Width = targetElement.ActualHeight * Ratio;
            }
        }
    }
}

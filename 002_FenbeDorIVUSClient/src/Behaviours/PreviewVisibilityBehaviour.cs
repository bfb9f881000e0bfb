/*
 * Removes the Target element from the attached Grid when Revision is Henan, so that revision never
 * shows it. The check runs from three places: when Target changes, when Revision changes and when
 * the behaviour attaches, because either property may be set before or after the Grid is known.
 * The removal is one-way: switching Revision back to Yidu, or detaching, does not put the element
 * back. Revision defaults to Yidu, and under Yidu nothing is removed.
 */
using FenbeDor.IVUS.Core;
using Microsoft.Xaml.Behaviors;
using System.Windows;
using System.Windows.Controls;

namespace FenbeDor.IVUS.Client.Behaviours
{
    public class PreviewVisibilityBehaviour : Behavior<FrameworkElement>
    {
        public FrameworkElement Target
        {
            get { return (FrameworkElement)GetValue(TargetProperty); }
            set { SetValue(TargetProperty, value); }
        }
        // Using a DependencyProperty as the backing store for Target.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty TargetProperty =
            DependencyProperty.Register("Target", typeof(FrameworkElement), typeof(PreviewVisibilityBehaviour), new PropertyMetadata(OnTargetChanged));

        /// <summary>
        /// Acts only when the new value is a FrameworkElement, so clearing Target does nothing. It
        /// reads control.Target, which already holds the new value when this callback runs.
        /// </summary>
        private static void OnTargetChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue is FrameworkElement element)
            {

                var control = d as PreviewVisibilityBehaviour;
                if (control != null && control.Revision == RevisionEnum.Henan)
                {
                    if (control.AssociatedObject is Grid grid)
                    {
                        // The Contains check makes repeated triggers harmless: once the element is
                        // gone, later calls do nothing.
                        if (grid.Children.Contains(control.Target))
                        {
                            grid.Children.Remove(control.Target);
                        }
                    }

                }
            }
        }

        public static readonly DependencyProperty RevisionProperty =
           DependencyProperty.Register("Revision", typeof(RevisionEnum), typeof(PreviewVisibilityBehaviour), new PropertyMetadata(RevisionEnum.Yidu, OnRevisionChanged));

        public RevisionEnum Revision
        {
            get { return (RevisionEnum)GetValue(RevisionProperty); }
            set { SetValue(RevisionProperty, value); }
        }

        private static void OnRevisionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var revisionvalue = e.NewValue;
            // Acts only on a change to Henan and uses whatever Target holds at that moment. A
            // Target assigned later is handled by OnTargetChanged instead.
            if (revisionvalue is RevisionEnum revision && revision == RevisionEnum.Henan)
            {
                var control = d as PreviewVisibilityBehaviour;
                if (control != null && control.AssociatedObject is Grid grid)
                {
                    if (grid.Children.Contains(control.Target))
                    {
                        grid.Children.Remove(control.Target);
                    }
                }

            }
        }
        /// <summary>
        /// Values set before the behaviour attaches see a null AssociatedObject in the property
        /// callbacks, so the removal is applied here once the Grid is known.
        /// </summary>
        protected override void OnAttached()
        {
            if (Revision == RevisionEnum.Henan && AssociatedObject is Grid grid && grid.Children.Contains(Target))
            {
                grid.Children.Remove(Target);
            }
        }

        protected override void OnDetaching()
        {
        }
    }
}

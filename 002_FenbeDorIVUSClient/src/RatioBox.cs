/*
 * Decorator that lays out its single child at a fixed width-to-height ratio, as large as fits and
 * centred, leaving empty bands along the other axis. While Ratio is NaN, the default, measuring
 * and arranging fall back to Decorator's own behaviour.
 */
using System.Windows;
using System.Windows.Controls;

namespace FenbeDor.IVUS.Client;

/// <summary>
/// 用于控制Canvas的大小，保持比例不变而留空白
/// </summary>
public class RatioBox : Decorator
{
    /// <summary>
    /// Changing Ratio re-runs both measure and arrange, so the child is resized immediately.
    /// </summary>
    public static readonly DependencyProperty RatioProperty =
        DependencyProperty.Register("Ratio", typeof(double), typeof(RatioBox),
            new FrameworkPropertyMetadata(double.NaN,
                FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsArrange));

    public double Ratio
    {
        get => (double)GetValue(RatioProperty);
        set => SetValue(RatioProperty, value);
    }


    protected override Size MeasureOverride(Size constraint)
    {
        double ratio = Ratio;
        if (double.IsNaN(ratio)) return base.MeasureOverride(constraint);


        UIElement child = Child;
        if (child != null)
        {
            var height = constraint.Height;
            // Fits by height first and shrinks if the result is too wide. Example: ratio 2 in
            // 400×300 gives 600 wide, which is too wide, so the child gets 400×200.
            var width = height * ratio;
            if (width > constraint.Width)
            {
                width = constraint.Width;
                height = width / ratio;
            }

            child.Measure(new Size(width, height));
        }

        // Desired size is reported as 0×0.
        return new Size();
    }


    protected override Size ArrangeOverride(Size arrangeSize)
    {
        double ratio = Ratio;
        if (double.IsNaN(ratio)) return base.ArrangeOverride(arrangeSize);

        UIElement child = Child;
        if (child != null)
        {
            var height = arrangeSize.Height;
            var width = height * ratio;
            if (width > arrangeSize.Width)
            {
                width = arrangeSize.Width;
                height = width / ratio;
            }

            // Centres the child. In the 400×300 example the offsets are 0 and 50.
            var offsetLeft = (arrangeSize.Width - width) / 2;
            var offsetTop = (arrangeSize.Height - height) / 2;
            var rectangle = new Rect(offsetLeft, offsetTop, width, height);
            child.Arrange(rectangle);
        }

        return arrangeSize;
    }
}

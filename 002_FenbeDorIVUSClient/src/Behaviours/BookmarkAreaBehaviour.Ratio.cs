namespace FenbeDor.IVUS.Client.Behaviours
{
    public partial class BookmarkAreaBehaviour
    {
        /// <summary>
        /// 按宽高比把 Target 放进 AssociatedObject 内最大的区域
        /// </summary>
        private void CalcBookmarkAreaByRatio(double ratio)
        {
            if (Target == null)
                return;

            var width = AssociatedObject.ActualWidth;
            var height = AssociatedObject.ActualHeight;
            // Example: ratio 16/9 in a 1000×400 area gives 1000 > 711, so Target becomes 711×400.
            if (width > height * ratio)
                width = height * ratio;
            else
                height = width / ratio;

            Target.Width = width;
            Target.Height = height;
        }
    }
}

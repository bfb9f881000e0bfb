/*
 * Lists the selectable aspect ratios, each with a label and its width-to-height value; 4:3 starts
 * selected.
 */
using System.Collections.Generic;

namespace FenbeDor.IVUS.Client.Views
{
    public class RatioCollection : List<RatioData>
    {
        public RatioCollection()
        {
            // Values are width divided by height, so 4:3 is 4 / 3 ≈ 1.333 and 16:9 is 16 / 9 ≈
            // 1.778.
            Add(new RatioData()
            {
                Name = "4:3",
                Value = 1.333333333,
                IsSelected = true,
            });
            Add(new RatioData()
            {
                Name = "5:4",
                Value = 1.25
            });
            Add(new RatioData()
            {
                Name = "1:1",
                Value = 1
            });
            Add(new RatioData()
            {
                Name = "16:9",
                Value = 1.777777777
            });
        }
    }
}

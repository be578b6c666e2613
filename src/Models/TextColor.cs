using System.Collections.Generic;

namespace OMENOverlay.Models
{
    /// <summary>
    /// The basic text colour palette; TextColorIndex in the config points into it.
    /// </summary>
    public static class TextColor
    {
        public static readonly List<(int R, int G, int B)> TextBasicColorDefinition = new List<(int R, int G, int B)>
        {
            (238, 238, 238),
            (255, 69, 58),
            (255, 159, 10),
            (255, 214, 10),
            (48, 209, 88),
            (100, 210, 255),
            (10, 132, 255),
            (191, 90, 242)
        };
    }
}

namespace OMENOverlay.Utilities
{
    /// <summary>
    /// A mouse click that the helper process reports, deserialized from the message's JSON.
    /// </summary>
    public class NewMouseMessageEventArgs
    {
        public MousePosition Position { get; set; }

        /// <summary>
        /// The click's screen position in pixels.
        /// </summary>
        public class MousePosition
        {
            public int x { get; set; }
            public int y { get; set; }
        }
    }
}

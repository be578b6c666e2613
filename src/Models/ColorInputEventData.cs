namespace OMENOverlay.Models
{
    /// <summary>
    /// What an RGB text box hands to its command: the routed event's name and which box raised it.
    /// </summary>
    public class ColorInputEventData
    {
        public string EventName { get; set; }
        public int RGBIndex { get; set; }
    }
}

/*
 * Holds an action name and label, set only in the constructor, sent through the event pipe.
 */
using System;

namespace OMENOverlay.ViewModels
{
    public class OverlayGAArgs
    {
        public string Action { get; private set; }

        public string Label { get; private set; }

        public OverlayGAArgs(string action, string label)
        {
            Action = action;
            Label = label;
        }
    }
}

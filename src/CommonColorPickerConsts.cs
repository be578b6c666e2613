/*
 * Index constants for the red, green and blue slots in color arrays and text-box collections.
 */
namespace OMENOverlay.ViewModels
{
    public class CommonColorPickerConsts
    {
        public const int Red = 0;
        public const int Green = 1;
        public const int Blue = 2;
    }
}

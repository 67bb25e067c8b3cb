/*
 * Groups the images, font, colors and pixel positions of one visual theme as a value type; copying
 * a Theme copies the image and font references, so both copies share the same objects.
 */
using System;

namespace MelriZa
{
    public struct Theme
    {
        public System.Drawing.Image ProductImage;
        public System.Drawing.Image Background;
        public System.Drawing.Image ButtonImage;

        public System.Drawing.Font DefaultFont;

        public System.Drawing.Color ProgressBarColor;
        public System.Drawing.Color ProgressBorderColor;
        public System.Drawing.Color ProgressBackColor;
        public System.Drawing.Color ButtonForeColor;
        public Int32 ButtonLocationX;
        public Int32 ButtonLocationY;
        public Int32 HeaderX;
        public Int32 HeaderY;
    }
}

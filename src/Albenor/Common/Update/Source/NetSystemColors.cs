/*
 * Builds UI colors by blending two system colors with a fixed weight, all through CalculateColor.
 * Each getter computes its color again, so it follows the current system colors. ControlColor
 * builds on BackgroundColor, and PressedColor builds on SelectionColor.
 */
using System.Drawing;

namespace Albenor.Common.Update.Source
{
    /// <summary>
    /// Ersatz für die SystemColors. So wird es auch im Citrix-Window angezeigt.
    /// </summary>
    internal class NetSystemColors
    {
        /// <summary>
        /// Das Farbgemisch von Fensterhintergrund und Controls.
        /// </summary>
        public static Color BackgroundColor
        {
            get { return CalculateColor(SystemColors.Window, SystemColors.Control, 220); }
        }

        /// <summary>
        /// Das Farbgemisch von Control und BackgroundColor.
        /// </summary>
        public static Color ControlColor
        {
            get { return CalculateColor(SystemColors.Control, BackgroundColor, 195); }
        }

        /// <summary>
        /// Das Farbgemisch aus Highlight und SelectionColor.
        /// </summary>
        public static Color PressedColor
        {
            get { return CalculateColor(SystemColors.Highlight, SelectionColor, 70); }
        }

        public static Color SelectionColorLight
        {
            get { return CalculateColor(SystemColors.Highlight, SystemColors.Window, 25); }
        }

        public static Color SelectionColor
        {
            get { return CalculateColor(SystemColors.Highlight, SystemColors.Window, 70); }
        }


        /// <summary>
        /// alpha is the share of front out of 255, and back gets the rest. Each channel is
        /// front*alpha/255 + back*(255-alpha)/255, cut down to a byte.
        /// </summary>
        static Color CalculateColor(Color front, Color back, int alpha)
        {
            // Both inputs are forced to full opacity, so only their RGB values count and the
            // result is always opaque.
            Color frontColor = Color.FromArgb(255, front);
            Color backColor = Color.FromArgb(255, back);

            float frontRed = frontColor.R;
            float frontGreen = frontColor.G;
            float frontBlue = frontColor.B;
            float backRed = backColor.R;
            float backGreen = backColor.G;
            float backBlue = backColor.B;

            // The channels are floats, so nothing is cut off until the byte cast, which truncates.
            // Example: alpha 220, front 255, back 240 gives 220 + 32.94 = 252.94, so 252.
            byte fRed = (byte)(frontRed * alpha / 255 + backRed * ((255 - alpha) / 255f));
            byte fGreen = (byte)(frontGreen * alpha / 255 + backGreen * ((255 - alpha) / 255f));
            byte fBlue = (byte)(frontBlue * alpha / 255 + backBlue * ((255 - alpha) / 255f));
           
            Color mixColor = Color.FromArgb(255, fRed, fGreen, fBlue);

            return mixColor;
        }
    }
}

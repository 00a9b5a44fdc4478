/*
 * Builds GDI+ color matrices and image attributes that tint a drawn image, scaling its red, green,
 * blue and alpha channels by the given color's channels.
 */
namespace TaskQueue.Monitor.Controls
{
    using System.Drawing;
    using System.Drawing.Imaging;

    public static class DrawUtils
    {
        public static ColorMatrix CreateColorMatrix(Color color)
        {
            // Example: Color.FromArgb(128, 255, 0, 0) gives opacity 128/255 ≈ 0.5 and zeroes green
            // and blue, so only red survives.
            var opacity = color.A / 255f;

            return new ColorMatrix
                       {
                           Matrix00 = color.R / 255f,
                           Matrix11 = color.G / 255f,
                           Matrix22 = color.B / 255f,
                           Matrix33 = opacity,
                           Matrix44 = 1f
                       };
        }

        public static ImageAttributes CreateImageAttributes(Color color)
        {
            var retVal = new ImageAttributes();
            var matrix = CreateColorMatrix(color);
            retVal.SetColorMatrices(matrix, new ColorMatrix());

            return retVal;
        }
    }
}

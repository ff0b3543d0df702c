/*
 * Stand-in for OpenCvSharp4.Extensions, a package this build does without: BitmapConverter.ToBitmap, the one
 * member GARTARIA calls, turns a camera frame into a System.Drawing.Bitmap through OpenCvSharp4's PNG
 * encoder.
 */
using System.IO;

namespace OpenCvSharp.Extensions;

public static class BitmapConverter
{
    public static System.Drawing.Bitmap ToBitmap(Mat src) => new(new MemoryStream(src.ToBytes(".png")));
}

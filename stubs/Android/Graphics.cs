// Stand-in for Android.Graphics: a Bitmap holds real RGBA pixels, decodes PNG/JPEG and writes them
// back (StbImageSharp, StbImageWriteSharp); the drawing types the renderers name only hold values.
using System;
using System.IO;
using System.Threading.Tasks;
using Android.Content.Res;
using StbImageSharp;
using StbImageWriteSharp;

namespace Android.Graphics
{
    public struct Color
    {
        public Color(int argb)
        {
            Argb = argb;
        }

        public int Argb { get; }

        public static Color Transparent => new Color(0);
    }

    public struct AndroidBitmapInfo
    {
        public uint Width;

        public uint Height;
    }

    public class Bitmap : Java.Lang.Object
    {
        /// <summary>A bitmap of the given size whose pixels are RGBA bytes, row by row.</summary>
        public Bitmap(int width, int height, byte[] rgba)
        {
            Width = width;
            Height = height;
            Pixels = rgba;
        }

        public int Width { get; }

        public int Height { get; }

        public byte[] Pixels { get; }

        public AndroidBitmapInfo GetBitmapInfo() => new AndroidBitmapInfo { Width = (uint)Width, Height = (uint)Height };

        public bool Compress(CompressFormat format, int quality, Stream stream)
        {
            var writer = new ImageWriter();
            if (format == CompressFormat.Png)
                writer.WritePng(Pixels, Width, Height, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, stream);
            else
                writer.WriteJpg(Pixels, Width, Height, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, stream, quality);
            return true;
        }

        public Task<bool> CompressAsync(CompressFormat format, int quality, Stream stream) =>
            Task.FromResult(Compress(format, quality, stream));

        /// <summary>Scales by nearest neighbour.</summary>
        public static Bitmap CreateScaledBitmap(Bitmap src, int dstWidth, int dstHeight, bool filter)
        {
            // The filter argument is ignored, while Android smooths the scaled pixels when it is
            // true.
            var pixels = new byte[dstWidth * dstHeight * 4];
            for (int y = 0; y < dstHeight; y++)
                for (int x = 0; x < dstWidth; x++)
                    Array.Copy(src.Pixels, ((y * src.Height / dstHeight) * src.Width + x * src.Width / dstWidth) * 4, pixels, (y * dstWidth + x) * 4, 4);
            return new Bitmap(dstWidth, dstHeight, pixels);
        }

        public sealed class CompressFormat : Java.Lang.Object
        {
            public static CompressFormat Png { get; } = new CompressFormat();

            public static CompressFormat Jpeg { get; } = new CompressFormat();
        }
    }

    public static class BitmapFactory
    {
        static Bitmap Decode(Stream stream)
        {
            var image = ImageResult.FromStream(stream, StbImageSharp.ColorComponents.RedGreenBlueAlpha);
            return new Bitmap(image.Width, image.Height, image.Data);
        }

        public static Task<Bitmap> DecodeStreamAsync(Stream stream) => Task.FromResult(Decode(stream));

        /// <summary>Decodes the drawable's file under res/drawable beside the program.</summary>
        public static Bitmap DecodeResource(Resources res, int id)
        {
            using var file = File.OpenRead(System.IO.Path.Combine(AppContext.BaseDirectory, "res", "drawable", Resources.NameOf("drawable", id) + ".png"));
            return Decode(file);
        }
    }

    public class Canvas : Java.Lang.Object
    {
    }

    public class Rect : Java.Lang.Object
    {
        public int Left { get; set; }

        public int Right { get; set; }

        public int Width() => Right - Left;
    }

    public class RectF : Java.Lang.Object
    {
        public RectF(float left, float top, float right, float bottom)
        {
        }
    }

    public class Point : Java.Lang.Object
    {
        public int X;

        public int Y;
    }

    public class Typeface : Java.Lang.Object
    {
        /// <summary>
        /// The asset manager and path are ignored, so a missing font file goes unnoticed, while
        /// Android loads the font and throws when the asset is not found.
        /// </summary>
        public static Typeface CreateFromAsset(AssetManager mgr, string path) => new Typeface();
    }

    public class Path : Java.Lang.Object
    {
        public void AddRoundRect(RectF rect, float rx, float ry, Direction dir)
        {
        }

        public sealed class Direction : Java.Lang.Object
        {
            public static Direction Cw { get; } = new Direction();
        }
    }

    public class Paint : Java.Lang.Object
    {
        public bool AntiAlias { get; set; }

        public Color Color { get; set; }

        public float StrokeWidth { get; set; }

        public void SetStyle(Style style)
        {
        }

        public void SetShadowLayer(float radius, float dx, float dy, Color shadowColor)
        {
        }

        public void Set(Paint src)
        {
            AntiAlias = src.AntiAlias;
            Color = src.Color;
            StrokeWidth = src.StrokeWidth;
        }

        public sealed class Style : Java.Lang.Object
        {
            public static Style Fill { get; } = new Style();

            public static Style Stroke { get; } = new Style();
        }
    }
}

namespace Android.Graphics.Drawables
{
    public class Drawable : Java.Lang.Object
    {
        public Rect Bounds { get; } = new Rect();

        /// <summary>
        /// Only left and right are kept, because this Rect has no top or bottom, while Android
        /// keeps all four edges.
        /// </summary>
        public void SetBounds(int left, int top, int right, int bottom)
        {
            Bounds.Left = left;
            Bounds.Right = right;
        }

        public virtual void Draw(Canvas canvas)
        {
        }
    }

    public class ShapeDrawable : Drawable
    {
        public ShapeDrawable(Shapes.Shape s)
        {
        }

        public Paint Paint { get; } = new Paint();
    }
}

namespace Android.Graphics.Drawables.Shapes
{
    public class Shape : Java.Lang.Object
    {
    }

    public class PathShape : Shape
    {
        public PathShape(Path path, float stdWidth, float stdHeight)
        {
        }
    }
}

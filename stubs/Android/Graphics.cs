// Stand-in for Android (Mono.Android): Android.Graphics — colours, typefaces from the app's Assets, and
// bitmaps that really decode, scale and compress (over SkiaSharp). No drawing on screen.
using System;
using System.Globalization;
using System.IO;
using System.Threading.Tasks;
using Android.Content.Res;
using SkiaSharp;

namespace Android.Graphics
{
    public struct Color
    {
        public byte A, R, G, B;
        public Color(int argb) { A = (byte)(argb >> 24); R = (byte)(argb >> 16); G = (byte)(argb >> 8); B = (byte)argb; }
        public Color(int r, int g, int b) : this(r, g, b, 255) { }
        public Color(int r, int g, int b, int a) { A = (byte)a; R = (byte)r; G = (byte)g; B = (byte)b; }
        public int ToArgb() => (A << 24) | (R << 16) | (G << 8) | B;
        public static implicit operator int(Color c) => c.ToArgb();
        public static Color Black => new Color(0, 0, 0);
        public static Color White => new Color(255, 255, 255);
        public static Color Gray => new Color(0x88, 0x88, 0x88);
        public static Color LightGray => new Color(0xcc, 0xcc, 0xcc);
        public static Color Red => new Color(255, 0, 0);
        public static Color Green => new Color(0, 255, 0);
        public static Color Blue => new Color(0, 0, 255);
        public static Color Transparent => new Color(0, 0, 0, 0);

        /// <summary>"#RRGGBB", "#AARRGGBB" or a colour name, as android.graphics.Color.parseColor.</summary>
        public static Color ParseColor(string colorString)
        {
            // Android's parseColor does not trim and also knows names such as cyan, magenta,
            // yellow and darkgray. This stub trims the input and treats null as empty. It knows
            // only the names below, so any other name throws IllegalArgumentException here.
            var s = colorString?.Trim() ?? "";
            if (s.StartsWith("#") && (s.Length == 7 || s.Length == 9) && uint.TryParse(s.Substring(1), NumberStyles.HexNumber, null, out var v))
                return new Color((int)(s.Length == 7 ? v | 0xff000000 : v));
            switch (s.ToLowerInvariant())
            {
                case "black": return Black;
                case "white": return White;
                case "gray": case "grey": return Gray;
                case "lightgray": case "lightgrey": return LightGray;
                case "red": return Red;
                case "green": return Green;
                case "blue": return Blue;
                case "transparent": return Transparent;
            }
            throw new Java.Lang.IllegalArgumentException("Unknown color");
        }
        public override string ToString() => "#" + ((uint)ToArgb()).ToString("X8");
    }

    public enum TypefaceStyle { Normal = 0, Bold = 1, Italic = 2, BoldItalic = 3 }

    public class Typeface : Java.Lang.Object
    {
        Typeface(string name, TypefaceStyle style) { Name = name; Style = style; }
        /// <summary>Stand-in: the asset path or family name.</summary>
        public string Name { get; }
        public TypefaceStyle Style { get; }
        public bool IsBold => (Style & TypefaceStyle.Bold) != 0;
        public static Typeface Default { get; } = new Typeface("sans-serif", TypefaceStyle.Normal);
        public static Typeface DefaultBold { get; } = new Typeface("sans-serif", TypefaceStyle.Bold);
        public static Typeface SansSerif => Default;
        public static Typeface Monospace { get; } = new Typeface("monospace", TypefaceStyle.Normal);
        public static Typeface Create(Typeface family, TypefaceStyle style) => new Typeface(family?.Name ?? "sans-serif", style);
        public static Typeface Create(string familyName, TypefaceStyle style) => new Typeface(familyName, style);
        /// <summary>The file must exist under the app's Assets folder, else "Font asset not found".</summary>
        public static Typeface CreateFromAsset(AssetManager mgr, string path)
        {
            if (!File.Exists(AssetManager.PathOf(path))) throw new Java.Lang.RuntimeException("Font asset not found " + path);
            // Only the file's existence is checked. Its contents are never read, so a file that is
            // not a font still yields a Typeface here with Normal style.
            return new Typeface(path, TypefaceStyle.Normal);
        }
        public override string ToString() => Name;
    }

    public class Bitmap : Java.Lang.Object
    {
        internal SKBitmap Sk;
        internal Bitmap(SKBitmap sk) { Sk = sk; }
        public int Width => Sk?.Width ?? 0;
        public int Height => Sk?.Height ?? 0;
        public int ByteCount => Sk?.ByteCount ?? 0;
        public bool IsRecycled => Sk == null;
        public void Recycle() { Sk?.Dispose(); Sk = null; }
        protected override void Dispose(bool disposing) => Recycle();
        /// <summary>
        /// On a recycled bitmap Sk is null, so this throws NullReferenceException, where Android
        /// throws IllegalStateException.
        /// </summary>
        public int GetPixel(int x, int y) => (int)(uint)Sk.GetPixel(x, y);

        /// <summary>Encodes into the stream (JPEG or PNG), as android.graphics.Bitmap.compress.</summary>
        public bool Compress(CompressFormat format, int quality, Stream stream)
        {
            if (Sk == null) throw new Java.Lang.IllegalStateException("Can't compress a recycled bitmap");
            using var image = SKImage.FromBitmap(Sk);
            // Android's compress throws IllegalArgumentException for a quality outside 0 to 100.
            // This stub clamps instead, so 150 encodes as 100 and -5 as 0.
            using var data = image.Encode(format.Sk, Math.Clamp(quality, 0, 100));
            if (data == null) return false;
            data.SaveTo(stream);
            return true;
        }
        /// <summary>
        /// The encoding runs synchronously on the caller's thread before the already-finished task
        /// is returned.
        /// </summary>
        public Task<bool> CompressAsync(CompressFormat format, int quality, Stream stream) => Task.FromResult(Compress(format, quality, stream));

        public static Bitmap CreateScaledBitmap(Bitmap src, int dstWidth, int dstHeight, bool filter)
        {
            if (dstWidth <= 0 || dstHeight <= 0) throw new Java.Lang.IllegalArgumentException("width and height must be > 0");
            return new Bitmap(src.Sk.Resize(new SKImageInfo(dstWidth, dstHeight, src.Sk.ColorType, src.Sk.AlphaType),
                new SKSamplingOptions(filter ? SKFilterMode.Linear : SKFilterMode.Nearest)));
        }
        /// <summary>
        /// The config is ignored: Rgb565 still gives SkiaSharp's default 32-bit bitmap, unlike
        /// Android, which gives a 16-bit RGB_565 one.
        /// </summary>
        public static Bitmap CreateBitmap(int width, int height, Config config) => new Bitmap(new SKBitmap(width, height));

        public sealed class CompressFormat : Java.Lang.Object
        {
            internal readonly SKEncodedImageFormat Sk;
            CompressFormat(SKEncodedImageFormat f) { Sk = f; }
            public static CompressFormat Jpeg { get; } = new CompressFormat(SKEncodedImageFormat.Jpeg);
            public static CompressFormat Png { get; } = new CompressFormat(SKEncodedImageFormat.Png);
            public static CompressFormat Webp { get; } = new CompressFormat(SKEncodedImageFormat.Webp);
        }
        public sealed class Config : Java.Lang.Object
        {
            public static Config Argb8888 { get; } = new Config();
            public static Config Rgb565 { get; } = new Config();
        }
    }

    /// <summary>Decodes image files for real; a missing or undecodable file gives null, as on Android.
    /// InSampleSize is rounded down to a power of two; InJustDecodeBounds only reads the size.</summary>
    public static class BitmapFactory
    {
        public class Options : Java.Lang.Object
        {
            public bool InJustDecodeBounds { get; set; }
            public int InSampleSize { get; set; }
            public bool InMutable { get; set; }
            public Bitmap.Config InPreferredConfig { get; set; }
            public int OutWidth { get; set; } = -1;
            public int OutHeight { get; set; } = -1;
            public string OutMimeType { get; set; }
        }

        public static Bitmap DecodeFile(string pathName) => DecodeFile(pathName, null);
        public static Bitmap DecodeFile(string pathName, Options opts)
        {
            if (string.IsNullOrEmpty(pathName) || !File.Exists(pathName)) return Fail(opts);
            using var stream = File.OpenRead(pathName);
            return DecodeStream(stream, null, opts);
        }
        public static Bitmap DecodeByteArray(byte[] data, int offset, int length) => DecodeByteArray(data, offset, length, null);
        public static Bitmap DecodeByteArray(byte[] data, int offset, int length, Options opts) => DecodeStream(new MemoryStream(data, offset, length), null, opts);
        public static Bitmap DecodeStream(Stream stream) => DecodeStream(stream, null, null);
        public static Bitmap DecodeStream(Stream stream, object outPadding, Options opts)
        {
            var buffer = new MemoryStream();
            stream.CopyTo(buffer);
            buffer.Position = 0;
            using var codec = SKCodec.Create(buffer);
            if (codec == null) return Fail(opts);
            int sample = 1;
            while (opts != null && sample * 2 <= opts.InSampleSize) sample *= 2;
            int w = (codec.Info.Width + sample - 1) / sample, h = (codec.Info.Height + sample - 1) / sample;
            if (opts != null) { opts.OutWidth = w; opts.OutHeight = h; opts.OutMimeType = "image/" + codec.EncodedFormat.ToString().ToLowerInvariant(); }
            if (opts?.InJustDecodeBounds == true) return null;
            // InMutable and InPreferredConfig are never read, so the decoded bitmap keeps the
            // codec's default colour type whatever config was asked for.
            var full = SKBitmap.Decode(codec);
            if (full == null) return Fail(opts);
            if (sample == 1) return new Bitmap(full);
            var scaled = full.Resize(new SKImageInfo(w, h, full.ColorType, full.AlphaType), new SKSamplingOptions(SKFilterMode.Linear));
            full.Dispose();
            return new Bitmap(scaled);
        }
        static Bitmap Fail(Options opts)
        {
            if (opts != null) { opts.OutWidth = -1; opts.OutHeight = -1; opts.OutMimeType = null; }
            return null;
        }
    }
}

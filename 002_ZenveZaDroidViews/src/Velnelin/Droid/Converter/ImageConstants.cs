using System;
using System.IO;
using Android.Graphics;

namespace Velnelin.Droid.Converter
{
    public static class ImageConstants
    {
        /// <summary>
        /// Decodes the image at path scaled down to fit width x height (aspect kept) for a
        /// thumbnail cell: it is first decoded with the largest power-of-two sample size that still
        /// leaves it at least that big, then scaled. Returns null for an empty path, a missing file
        /// or a file that is no image, so empty photo cells show nothing.
        /// </summary>
        public static Bitmap LoadAndResizeBitmap(string path, int width, int height)
        {
            if (string.IsNullOrEmpty(path) || width <= 0 || height <= 0 || !File.Exists(path))
            {
                return null;
            }

            var options = new BitmapFactory.Options { InJustDecodeBounds = true };
            BitmapFactory.DecodeFile(path, options);
            int outWidth = options.OutWidth;
            int outHeight = options.OutHeight;
            if (outWidth <= 0 || outHeight <= 0)
            {
                return null;
            }

            int inSampleSize = 1;
            while (outWidth / (inSampleSize * 2) >= width && outHeight / (inSampleSize * 2) >= height)
            {
                inSampleSize *= 2;
            }

            options.InJustDecodeBounds = false;
            options.InSampleSize = inSampleSize;
            Bitmap sampled = BitmapFactory.DecodeFile(path, options);
            if (sampled == null)
            {
                return null;
            }

            float scale = Math.Min((float)width / sampled.Width, (float)height / sampled.Height);
            if (scale >= 1f)
            {
                return sampled;
            }

            int scaledWidth = Math.Max(1, (int)Math.Round(sampled.Width * scale));
            int scaledHeight = Math.Max(1, (int)Math.Round(sampled.Height * scale));
            Bitmap scaled = Bitmap.CreateScaledBitmap(sampled, scaledWidth, scaledHeight, true);
            if (!ReferenceEquals(scaled, sampled))
            {
                sampled.Recycle();
            }
            return scaled;
        }
    }
}

using System;
using System.IO;
using Android.Graphics;

namespace ZenveZa.Droid.Services
{
    /// <summary>
    /// IRSCompress on Android's Bitmap API: re-encodes a camera photo as a JPEG of the given
    /// quality, and makes a JPEG thumbnail that fits in the given size.
    /// </summary>
    public class RSCompress : IRSCompress
    {
        /// <summary>
        /// JPEG quality of thumbnails.
        /// </summary>
        public const int ThumbnailQuality = 80;

        /// <summary>
        /// Decodes the image and encodes it again as a JPEG of quality _compressAmount (0-100).
        /// The result is positioned at its start. Throws InvalidDataException when the stream
        /// holds no image.
        /// </summary>
        public MemoryStream compressImage(Stream _image, int _compressAmount)
        {
            if (_image == null)
            {
                throw new ArgumentNullException(nameof(_image));
            }
            int quality = Math.Max(0, Math.Min(100, _compressAmount));

            Bitmap bitmap = BitmapFactory.DecodeStream(_image);
            if (bitmap == null)
            {
                throw new InvalidDataException("The picture could not be decoded as an image.");
            }
            try
            {
                return Encode(bitmap, quality);
            }
            finally
            {
                bitmap.Recycle();
            }
        }

        /// <summary>
        /// A JPEG thumbnail of the image that fits in _width x _height with its aspect kept (an
        /// image already smaller is kept at its size). The source stream is read from its start
        /// and left at its start. Throws InvalidDataException when it holds no image.
        /// </summary>
        public MemoryStream thumbnailImage(MemoryStream _image, int _width, int _height)
        {
            if (_image == null)
            {
                throw new ArgumentNullException(nameof(_image));
            }
            if (_width <= 0 || _height <= 0)
            {
                throw new ArgumentOutOfRangeException(nameof(_width), "The thumbnail size must be positive.");
            }

            _image.Position = 0;
            Bitmap source = BitmapFactory.DecodeStream(_image);
            _image.Position = 0;
            if (source == null)
            {
                throw new InvalidDataException("The picture could not be decoded as an image.");
            }

            float scale = Math.Min(1f, Math.Min((float)_width / source.Width, (float)_height / source.Height));
            int thumbWidth = Math.Max(1, (int)Math.Round(source.Width * scale));
            int thumbHeight = Math.Max(1, (int)Math.Round(source.Height * scale));
            Bitmap thumbnail = Bitmap.CreateScaledBitmap(source, thumbWidth, thumbHeight, true);
            try
            {
                return Encode(thumbnail, ThumbnailQuality);
            }
            finally
            {
                if (!ReferenceEquals(thumbnail, source))
                {
                    thumbnail.Recycle();
                }
                source.Recycle();
            }
        }

        static MemoryStream Encode(Bitmap bitmap, int quality)
        {
            var output = new MemoryStream();
            if (!bitmap.Compress(Bitmap.CompressFormat.Jpeg, quality, output))
            {
                throw new InvalidDataException("The picture could not be encoded as a JPEG.");
            }
            output.Position = 0;
            return output;
        }
    }
}

/*
 * Contract for compressing an image stream and scaling an image to a width and height, each
 * returning a MemoryStream.
 */
using System.IO;

namespace ZenveZa
{
    public interface IRSCompress
    {
        MemoryStream compressImage(Stream _image, int _compressAmount);
        MemoryStream thumbnailImage(MemoryStream _image, int _width, int _height);
    }
}

/*
 * Adds to IRSCompress variants that write a compressed image or a thumbnail to a target path and
 * return a bool.
 */
using System.IO;

namespace ZenveZa
{
    public interface IRSAdvanceCompression : IRSCompress
    {
        bool CompressImage(Stream imageStream, string targetPath, int _compressAmount);
        bool ThumbnailImage(Stream imageStream, string targetPath, int _width, int _height);
    }
}

/*
 * Two photo actions numbered from one, so the default value names neither.
 */
namespace ZenveZa
{
    public enum PhotoOperation
    {
        Remove = 1,
        ReCapture = 2
    }
}

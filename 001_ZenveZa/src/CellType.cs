/*
 * Three cell kinds numbered from one: Photo, AdditionalPhoto and Note.
 */
namespace ZenveZa
{
    public enum CellType
    {
        Photo = 1,
        AdditionalPhoto = 2,
        Note = 3
    }
}

/*
 * Sorts files into PDF, Image or Unsupported, valued zero to two.
 */
namespace IxreVo
{
    public enum FileType
    {
        PDF,
        Image,
        Unsupported,
    }
}

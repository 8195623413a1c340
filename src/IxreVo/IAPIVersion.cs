/*
 * Pairs an API capability enum, valued zero to three, with an interface exposing settable current
 * and fallback versions.
 */
namespace IxreVo
{
    public enum APIVersion
    {
        PreAPIVersioning,
        InventorySupport,
        MaterialAllocationSupport,
        ImagesSupport
    }

    public interface IAPIVersion
    {
        APIVersion APIVersion { get; set; }
        APIVersion FallbackVersion { get; set; } 
    }
}

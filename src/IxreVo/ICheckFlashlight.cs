/*
 * Declares one check reporting whether the device has a flashlight.
 */
namespace IxreVo
{
    public interface ICheckFlashlight
    {
        bool hasFlashlight();
    }
}

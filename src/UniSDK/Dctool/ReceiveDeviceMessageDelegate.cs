/*
 * Delegate for a callback that takes one string and returns nothing.
 */
namespace UniSDK.Dctool
{
    public delegate void ReceiveDeviceMessageDelegate(string retuslt);
}

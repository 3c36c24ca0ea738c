/*
 * Enumerates order states 0 to 7: preparing, then checking, ok and error steps for SDK and for GS,
 * then a wrong product id.
 */
namespace BrivoRix.Unity3d
{
    public enum OrderStatus
    {
        OS_PREPARING = 0,
        OS_SDK_CHECKING = 1,
        OS_SDK_CHECK_OK = 2,
        OS_SDK_CHECK_ERR = 3,
        OS_GS_CHECKING = 4,
        OS_GS_CHECK_OK = 5,
        OS_GS_CHECK_ERR = 6,
        OS_WRONG_PRODUCT_ID = 7,
    }
}

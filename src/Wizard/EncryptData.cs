/*
 * Defines a class with no fields or methods, so its instances carry no data.
 */
using LitJson;

namespace Wizard
{
    public class EncryptData
    {
    }
}

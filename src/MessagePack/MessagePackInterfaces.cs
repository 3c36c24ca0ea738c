namespace MessagePack
{
    public interface IFormatterResolver
    {
        MessagePack.Formatters.IMessagePackFormatter<T> GetFormatter<T>();
    }

    public interface IMessagePackSerializationCallbackReceiver
    {
        void OnBeforeSerialize();
        void OnAfterDeserialize();
    }

    public static class ReservedMessagePackExtensionTypeCode
    {
        /// <summary>
        /// Extension type code -1 is reserved for timestamps; user extension codes must not reuse
        /// it.
        /// </summary>
        public const sbyte DateTime = -1;
    }
}

namespace MessagePack.Internal
{
    internal delegate T AnonymousDeserializeFunc<T>(object[] customFormatters, byte[] bytes, int offset, IFormatterResolver resolver, out int readSize);
}

namespace Cute
{
    /// <summary>A local key-value store of strings.</summary>
    public interface ILocalKVS
    {
        string savePath { get; }

        string Get(string name);

        void Set(string name, string value);

        void Delete(string name);

        void DeleteAll();
    }
}

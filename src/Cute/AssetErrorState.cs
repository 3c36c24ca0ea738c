namespace Cute
{
    /// <summary>
    /// Shared by the requests of one batch: the first failure is kept, so the batch can tell
    /// whether any of its assets failed.
    /// </summary>
    public class AssetErrorState
    {
        public bool isError { get; private set; }
        public string assetName { get; private set; }
        public string message { get; private set; }

        public void SetError(string assetName, string message)
        {
            if (isError)
            {
                return;
            }
            isError = true;
            this.assetName = assetName;
            this.message = message;
        }

        public void Clear()
        {
            isError = false;
            assetName = null;
            message = null;
        }
    }
}

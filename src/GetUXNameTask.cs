/// <summary>
/// Network task whose URL is the application server URL followed by a fixed account path.
/// </summary>
public class GetUXNameTask : Cute.NetworkTask
{
    public GetUXNameTask()
        : base()
    {
    }

    public override string Url
    {
        get
        {
            return string.Format("{0}{1}", Cute.CustomPreference.GetApplicationServerURL(), "account/get_zenvalor_used_name");
        }
    }
}

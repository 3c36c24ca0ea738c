/// <summary>
/// Common header fields inherited by the record classes that derive from it.
/// </summary>
public class HeaderData
{
  public int result_code;
  public int resource_version;
  public string parameter_version;
  public int servertime;
  public string udid;
  public int viewer_id;
  public string result_message;
}

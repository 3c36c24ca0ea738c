/*
 * Lists the ways a form body can be encoded, with Automatic as the zero default.
 */
namespace BestHTTP.Forms
{
	public enum HTTPFormUsage
	{
		Automatic,
		UrlEncoded,
		Multipart,
		RawJSon,
		Unity
	}
}

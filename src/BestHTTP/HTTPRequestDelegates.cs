/*
 * Callback signatures tied to an HTTPRequest: before headers are sent, before a redirect, on
 * download and upload progress, on each header, and on finish.
 */
using System;
using System.Collections.Generic;

namespace BestHTTP
{
	public delegate void OnBeforeHeaderSendDelegate(HTTPRequest req);

	public delegate bool OnBeforeRedirectionDelegate(HTTPRequest originalRequest, HTTPResponse response, Uri redirectUri);

	/// <summary>
	/// downloaded and downloadLength are long, so sizes above 2 GB still fit.
	/// </summary>
	public delegate void OnDownloadProgressDelegate(HTTPRequest originalRequest, long downloaded, long downloadLength);

	public delegate void OnHeaderEnumerationDelegate(string header, List<string> values);

	public delegate void OnRequestFinishedDelegate(HTTPRequest originalRequest, HTTPResponse response);

	public delegate void OnUploadProgressDelegate(HTTPRequest originalRequest, long uploaded, long uploadLength);
}

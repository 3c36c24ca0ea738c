// Stand-in for the BestHTTP client plug-in's HTTP request and response, handing on to System.Net.Http.HttpClient.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;

namespace BestHTTP
{
    public enum HTTPMethods : byte
    {
        Get,
        Head,
        Post,
        Put,
        Delete,
        Patch
    }

    /// <summary>
    /// Initial is only the default value; this stub never sets BestHTTP's Queued or
    /// ConnectionTimedOut states.
    /// </summary>
    public enum HTTPRequestStates
    {
        Initial,
        Processing,
        Finished,
        Error,
        Aborted,
        TimedOut
    }

    /// <summary>
    /// One request: Send starts it, and Callback is called on the player loop's thread when it ends,
    /// with the response or, on a failure, null (State and Exception tell why).
    /// </summary>
    public class HTTPRequest
    {
        private static readonly HttpClient s_Client = new HttpClient { Timeout = System.Threading.Timeout.InfiniteTimeSpan };

        private readonly Dictionary<string, List<string>> _headers = new Dictionary<string, List<string>>();
        private CancellationTokenSource _cancel;

        public Uri Uri { get; private set; }
        public HTTPMethods MethodType { get; set; }
        public byte[] RawData { get; set; }
        public OnRequestFinishedDelegate Callback { get; set; }
        public TimeSpan Timeout { get; set; }
        public HTTPRequestStates State { get; private set; }
        public HTTPResponse Response { get; private set; }
        public Exception Exception { get; private set; }
        public object Tag { get; set; }

        public HTTPRequest(Uri uri, OnRequestFinishedDelegate callback)
            : this(uri, HTTPMethods.Get, callback)
        {
        }

        public HTTPRequest(Uri uri, HTTPMethods methodType, OnRequestFinishedDelegate callback)
        {
            Uri = uri;
            MethodType = methodType;
            Callback = callback;
            Timeout = TimeSpan.FromSeconds(60);
        }

        public void AddHeader(string name, string value)
        {
            List<string> values;
            if (!_headers.TryGetValue(name, out values))
            {
                values = new List<string>();
                _headers[name] = values;
            }
            values.Add(value);
        }

        public void SetHeader(string name, string value)
        {
            _headers[name] = new List<string> { value };
        }

        public HTTPRequest Send()
        {
            State = HTTPRequestStates.Processing;
            // Timeout bounds the whole exchange, including reading the body, through one token.
            // This stub has no separate connect timeout like BestHTTP's ConnectTimeout.
            _cancel = new CancellationTokenSource(Timeout);
            Task.Run(Run);
            return this;
        }

        public void Abort()
        {
            if (State != HTTPRequestStates.Processing)
            {
                return;
            }
            State = HTTPRequestStates.Aborted;
            _cancel.Cancel();
        }

        private async Task Run()
        {
            HTTPResponse response = null;
            HTTPRequestStates state = HTTPRequestStates.Finished;
            try
            {
                using (HttpRequestMessage message = new HttpRequestMessage(new HttpMethod(MethodType.ToString().ToUpperInvariant()), UnityEngine.Networking.ServerRedirect.Apply(Uri)))
                {
                    if (RawData != null)
                    {
                        message.Content = new ByteArrayContent(RawData);
                    }
                    foreach (KeyValuePair<string, List<string>> header in _headers)
                    {
                        // A header the request message refuses, such as Content-Type, is kept only
                        // when RawData gives a body. Otherwise it is silently not sent, whereas
                        // BestHTTP writes every header added.
                        if (!message.Headers.TryAddWithoutValidation(header.Key, header.Value) && message.Content != null)
                        {
                            message.Content.Headers.TryAddWithoutValidation(header.Key, header.Value);
                        }
                    }
                    using (HttpResponseMessage answer = await s_Client.SendAsync(message, _cancel.Token).ConfigureAwait(false))
                    {
                        byte[] data = await answer.Content.ReadAsByteArrayAsync(_cancel.Token).ConfigureAwait(false);
                        response = new HTTPResponse(this, (int)answer.StatusCode, answer.ReasonPhrase, data);
                        foreach (KeyValuePair<string, IEnumerable<string>> header in answer.Headers)
                        {
                            response.Headers[header.Key.ToLowerInvariant()] = new List<string>(header.Value);
                        }
                        foreach (KeyValuePair<string, IEnumerable<string>> header in answer.Content.Headers)
                        {
                            response.Headers[header.Key.ToLowerInvariant()] = new List<string>(header.Value);
                        }
                    }
                }
            }
            catch (OperationCanceledException e)
            {
                state = State == HTTPRequestStates.Aborted ? HTTPRequestStates.Aborted : HTTPRequestStates.TimedOut;
                Exception = e;
            }
            catch (Exception e)
            {
                state = HTTPRequestStates.Error;
                Exception = e;
            }
            PlayerLoop.Post(() =>
            {
                State = state;
                Response = response;
                if (Callback != null)
                {
                    Callback(this, response);
                }
            });
        }
    }

    public class HTTPResponse
    {
        public HTTPRequest Request { get; private set; }
        public int StatusCode { get; private set; }
        public string Message { get; private set; }
        public byte[] Data { get; private set; }
        public Dictionary<string, List<string>> Headers { get; private set; }

        public HTTPResponse(HTTPRequest request, int statusCode, string message, byte[] data)
        {
            Request = request;
            StatusCode = statusCode;
            Message = message;
            Data = data;
            Headers = new Dictionary<string, List<string>>();
        }

        public bool IsSuccess
        {
            get { return StatusCode >= 200 && StatusCode < 300 || StatusCode == 304; }
        }

        public string DataAsText
        {
            get { return Data == null ? null : Encoding.UTF8.GetString(Data); }
        }

        public string GetFirstHeaderValue(string name)
        {
            List<string> values;
            return Headers.TryGetValue(name.ToLowerInvariant(), out values) && values.Count > 0 ? values[0] : null;
        }
    }

    /// <summary>A connection of the plug-in's pool; named only by HTTPConnectionRecycledDelegate.</summary>
    internal class ConnectionBase
    {
    }
}

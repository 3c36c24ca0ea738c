/*
 * Sends one NetworkTask over a single shared HttpClient and turns every outcome into a Response
 * instead of an exception. Send builds the message synchronously: the method comes from
 * IsUseGetMethod, the UDID, SID and VIEWER_ID headers come from Certification, and for a POST the
 * task's Params are serialised with LitJson. SendAsync then applies the per-call time-out and
 * reads the body. Status tells an HTTP failure or exception apart from a time-out.
 */
using System;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using LitJson;

namespace Cute.Network
{
    /// <summary>
    /// The HTTP exchange of one task: the task's parameters as a JSON body (or a GET without one),
    /// the client's certification in the headers, and the answer's text.
    /// </summary>
    public static class HttpConnection
    {
        public enum Status
        {
            Ok,
            HttpError,
            TimeOut,
        }

        public class Response
        {
            public Status Status;
            public int HttpStatus;
            public string Text = "";
            public string Error = "";
        }

        public const string HEADER_UDID = "UDID";
        public const string HEADER_SESSION_ID = "SID";
        public const string HEADER_VIEWER_ID = "VIEWER_ID";

        /// <summary>
        /// The client's own Timeout is infinite, so only the per-request token in SendAsync decides
        /// when a call gives up. A non-positive timeOutSeconds therefore sets no limit at all.
        /// </summary>
        private static readonly HttpClient s_Client = new HttpClient() { Timeout = Timeout.InfiniteTimeSpan };

        /// <summary>
        /// Builds the request on the calling thread and sends it; the task completes when the answer
        /// is read. A time-out of zero or less waits as long as it takes.
        /// </summary>
        public static Task<Response> Send(NetworkTask task, float timeOutSeconds)
        {
            HttpRequestMessage message;
            try
            {
                message = new HttpRequestMessage(task.IsUseGetMethod ? HttpMethod.Get : HttpMethod.Post, task.Url);
            }
            catch (Exception e)
            {
                // A Url the request constructor rejects is reported as HttpError with the
                // exception text, not thrown.
                Response invalid = new Response();
                invalid.Status = Status.HttpError;
                invalid.Error = e.Message;
                return Task.FromResult(invalid);
            }
            message.Headers.TryAddWithoutValidation(HEADER_UDID, Certification.Udid ?? "");
            message.Headers.TryAddWithoutValidation(HEADER_SESSION_ID, Certification.SessionId ?? "");
            // ViewerId always goes into the header, even when it is 0, whereas viewer_id in the
            // body is filled only when it is non-zero.
            message.Headers.TryAddWithoutValidation(HEADER_VIEWER_ID, Certification.ViewerId.ToString());
            if (!task.IsUseGetMethod)
            {
                if (task.Params != null && Certification.ViewerId != 0)
                {
                    // This writes into the task's own Params object, so the id stays on it after
                    // the call.
                    task.Params.viewer_id = Certification.ViewerId.ToString();
                }
                // A POST without Params still carries an empty JSON object as its body.
                string body = task.Params != null ? JsonMapper.ToJson(task.Params) : "{}";
                message.Content = new StringContent(body, Encoding.UTF8, "application/json");
            }
            return SendAsync(message, timeOutSeconds);
        }

        private static async Task<Response> SendAsync(HttpRequestMessage message, float timeOutSeconds)
        {
            Response response = new Response();
            using (CancellationTokenSource timeOut = new CancellationTokenSource())
            {
                if (timeOutSeconds > 0f)
                {
                    timeOut.CancelAfter(TimeSpan.FromSeconds(timeOutSeconds));
                }
                try
                {
                    using (HttpResponseMessage answer = await s_Client.SendAsync(message, timeOut.Token).ConfigureAwait(false))
                    {
                        response.HttpStatus = (int)answer.StatusCode;
                        // The body is read for error statuses too, so Text holds the server's
                        // answer whatever the status, and the same token bounds the read.
                        response.Text = await answer.Content.ReadAsStringAsync(timeOut.Token).ConfigureAwait(false);
                        response.Status = answer.IsSuccessStatusCode ? Status.Ok : Status.HttpError;
                    }
                }
                catch (OperationCanceledException)
                {
                    // The only token passed is the time-out one, so a cancellation is reported as
                    // TimeOut.
                    response.Status = Status.TimeOut;
                }
                catch (Exception e)
                {
                    response.Status = Status.HttpError;
                    response.Error = e.Message;
                }
                finally
                {
                    // The message is disposed after every outcome, so it cannot be sent a second
                    // time.
                    message.Dispose();
                }
            }
            return response;
        }
    }
}

/*
 * Resolves a host name to an IP address through an HTTP DNS service and rebuilds the given URL
 * around that IP, running as a persistent singleton MonoBehaviour. HttpDNSParse starts a coroutine
 * that strips an http or https scheme and splits the host from the path. It then either skips
 * hosts that are already IP literals, reuses a cached IP, or queries the service with a
 * three-second timeout. Only one resolution runs at a time: later calls wait on the isConnecting
 * flag, since all of them share fields such as domainName and httpDnsAddress. Every path ends by
 * invoking the optional callback, and inside it GetHttpDnsAddrs returns the rewritten URL or null.
 */
using System;
using System.Collections;
using System.Net.Security;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.Networking;
using LitJson;
using System.Collections.Generic;
using Cute;

namespace BrivoRix.Unity3d
{
    public class HttpDNS : MonoBehaviour
    {
        /// <summary>
        /// The host part from the most recent parse, without scheme or path; null before any parse.
        /// </summary>
        public string DomainName
        {
            get
            {
                return domainName;
            }
        }

        public bool GetResult
        {
            //阿里HttpDNS和传统DNS是否获取成功的结果 
            //获取成功是true，获取失败的时候是false

            get
            {
                return getResult;
            }
        }

        /// <summary>
        /// Set by the first component to run Awake; null until then.
        /// </summary>
        public static HttpDNS Instance
        {
            get { return instance; }
        }

        const string successCode = "0";             // 成功
        const string allFail = "1";                 // 用户签名设置超时或用户AccountID非法或用户并发超限或用户骗域名配置错误
        const string failAuth = "1000";             // 账户验证失败
        const string missDomain = "1001";           // 域名参数错误
        const string illegalDomain = "1002";        // 域名未实名认证
        const string failDomain = "1004";           // 查询域名service cname失败
        const string failCname = "1005";            // 查询域名源cname失败
        const string cnameSelf = "1006";            // httpdns-sc1.com cname配置错误
        const string onlyDns = "2";                 // httpdns-sc1.com解析失败
        const string onlyHttpdns = "3";             // 源域名解析失败
        const string failLocalConfig = "4";         //本地域名解析失败
        const string failParameter = "5";           //参数错误

        private string anycastIP = "203.0.113.4";//APO的服务器地址
        private string httpDNSEnterIP = "https://dns-update.example/hdserver";

        //阿里HttpDNS的IP
        private string httpDnsIP;
        //传统DNS的IP
        private string dnsIP;

        //阿里HttpDNS是否获取成功
        private bool getHttpDns;
        //传统DNS是否获取成功
        private bool getDns;

        //阿里HttpDNS和传统DNS是否获取成功的结果 
        private bool getResult;

        /// <summary>
        /// The result of the last resolution: scheme + IP + path. It is null when the host was
        /// already an IP, the request failed or timed out, or the response had no address.
        /// </summary>
        private string httpDnsAddress;

        private string url;

        /// <summary>
        /// The path from the first '/' onward, including that slash; empty when the input has no
        /// path.
        /// </summary>
        private string childDomain;
        private string domainName;
        private string originalDomain;

        /// <summary>
        /// Compared against Time.realtimeSinceStartup, so the code treats it as seconds.
        /// </summary>
        private int ttl;

        /// <summary>
        /// Keyed by host name. The three caches are written together only after a successful
        /// response and are emptied only in OnDestroy.
        /// </summary>
        private Dictionary<string, string> cacheIP;
        private Dictionary<string, int> cacheTtl;
        private Dictionary<string, float> cacheLastRequestTime;

        /// <summary>
        /// The network state recorded after the last response with a body; a cached IP is reused
        /// only while the current state still equals it.
        /// </summary>
        private string oldNetworkState;
        private bool needRequest;

        /// <summary>
        /// Works as a per-instance lock: HandleDomain waits frame by frame while it is true, which
        /// keeps the shared fields from being overwritten mid-resolution.
        /// </summary>
        private bool isConnecting;
        private static HttpDNS instance;

        void Awake()
        {
            // The first instance wins and survives scene loads; a later copy leaves instance
            // unchanged.
            if (instance == null)
            {
                instance = this;
                DontDestroyOnLoad(this);
            }
        }

        void Start()
        {
            Wizard.LocalLog.ClearTraceLog();
            // The caches are created here, so HttpDNSParse must not run before Start, or the
            // cacheTtl lookup throws a NullReferenceException.
            cacheIP = new Dictionary<string, string>();
            cacheTtl = new Dictionary<string, int>();
            cacheLastRequestTime = new Dictionary<string, float>();
        }

        IEnumerator ConnectHttpDNSServer()
        {
            //和HttpDNS服务器建立连接，进行域名解析操作
            using (UnityWebRequest request = UnityWebRequest.Get(httpDNSEnterIP))
            {
                yield return request.SendWebRequest();

                if (!request.isHttpError && !request.isNetworkError && request.isDone && request.downloadHandler.text != null &&
                    request.downloadHandler.text != "")
                {
                    JsonData result = JsonMapper.ToObject(DecodeBase64("utf-8", request.downloadHandler.text));
                    anycastIP = result["mainland"][0].ToString();
                }

                request.Dispose();
            }
        }
        public void HttpDNSParse(string domain,Action callBack = null)
        {
            // Returns at once; the result arrives only through the callback and GetHttpDnsAddrs.
            NtDRPF.SendHttpDNSLog("HttpDNS开始解析：" + domain);
            originalDomain = domain;
            StartCoroutine(GetHttpDNSIP(domain,callBack));
        }

        IEnumerator GetHttpDNSIP(string domain, Action callBack = null)
        {
            if (domain.StartsWith("http"))
            {
                if (domain.Substring(0, domain.IndexOf(":")).Equals("https"))
                {
                    yield return StartCoroutine(HandleDomain(domain, "https://", callBack));
                }
                else
                {
                    yield return StartCoroutine(HandleDomain(domain, "http://", callBack));
                }
            }
            else
            {
                yield return StartCoroutine(HandleDomain(domain, null, callBack));
            }
        }

        IEnumerator HandleDomain(string domain, string replaceStr, Action callBack = null)
        {
            while (isConnecting)
            {
                // Yields one frame at a time until the running resolution releases the flag.
                yield return null;
            }
            isConnecting = true;

            if (replaceStr != null)
            {
                domain = domain.Replace(replaceStr, "");
            }
            // Example: "a.example/v1/x" gives domainName "a.example" and childDomain "/v1/x".
            // Because the test is > 0, a '/' at position 0 is treated as no path.
            if (domain.IndexOf("/") > 0)
            {
                childDomain = domain.Substring(domain.IndexOf("/"), domain.Length - domain.IndexOf("/"));
                domainName = domain.Substring(0, domain.IndexOf("/"));
            }
            else
            {
                childDomain = "";
                domainName = domain;
            }

            //判断是否本来是ip地址
            if (Regex.IsMatch(domainName, @"(?=(\b|\D))(((\d{1,2})|(1\d{1,2})|(2[0-4]\d)|(25[0-5]))\.){3}((\d{1,2})|(1\d{1,2})|(2[0-4]\d)|(25[0-5]))(?=(\b|\D))"))
            {
                NtDRPF.SendHttpDNSLog("这已经是一个IP地址：" + domainName);
                httpDnsAddress = null;

                if (callBack != null)
                {
                    callBack.Call();
                }
                isConnecting = false;
            }
            else
            {
                if (cacheTtl.ContainsKey(domainName))
                {
                    // A cached entry goes stale after three quarters of its TTL. Example: ttl 600
                    // and a last request at 100 s mean the entry is reused until 550 s, after
                    // which a new request is made.
                    if (Time.realtimeSinceStartup - cacheLastRequestTime[domainName] > 0.75f * cacheTtl[domainName])
                    {
                        needRequest = true;
                    }
                    else
                    {
                        needRequest = false;
                    }
                }
                else
                {
                    needRequest = true;
                }

                Cute.Toolbox.DeviceManager.GeDeviceInfo();

                NtDRPF.SendHttpDNSLog("现在的网络是：" + Cute.Toolbox.DeviceManager.GetNetworkState());

                // Reuse needs an unchanged network state, a cached IP and an entry that is not
                // stale. A null replaceStr concatenates as an empty string, so hosts given without
                // a scheme come back without one.
                if (oldNetworkState == Cute.Toolbox.DeviceManager.GetNetworkState() && cacheIP.ContainsKey(domainName) && !needRequest)
                {
                    httpDnsAddress = replaceStr + cacheIP[domainName] + childDomain;
                    NtDRPF.SendHttpDNSLog("现在用的是缓存地址：" + httpDnsAddress);

                    if (callBack != null)
                    {
                        callBack.Call();
                    }

                    isConnecting = false;
                }
                else
                {
                    // Builds scheme + anycastIP + "/v2/?domain=" + host. Without a scheme on the
                    // input, the query URL has none either.
                    url = replaceStr + anycastIP + "/" + "v2/" + "?" + "domain" + "=" + domainName;

                    using (UnityWebRequest request = UnityWebRequest.Get(url))
                    {
                        request.SetRequestHeader("AUTH-TOKEN", "YOUR_HTTPDNS_AUTH_TOKEN");
                        request.SetRequestHeader("AUTH-PROJECT", ConstProp.UNISDK_DRPF_ID);

                        // The request is not yielded on directly; the loop below polls it each
                        // frame so it can give up after three seconds.
                        request.SendWebRequest();

                        var isTimeOut = false;
                        float oldTime = Time.realtimeSinceStartup;
                        var timeOut = 3f;
                        while (!request.isDone) {
                            if ((Time.realtimeSinceStartup - oldTime) > timeOut) {
                                isTimeOut = true;
                                break;
                            }
                            yield return null;
                        }

                        // A timeout counts as a failure even if the request later completes, and
                        // the address is left null.
                        if ((request.isHttpError || request.isNetworkError) || isTimeOut)
                        {
                            NtDRPF.SendHttpDNSLog("域名HttpDNS解析失败：" + domainName);
                            if(request.error != null)
                            {
                                NtDRPF.SendHttpDNSLog("域名HttpDNS解析失败的原因：" + request.error);
                            }
                            httpDnsAddress = null;
                        }
                        else if (request.isDone)
                        {
                            if (request.downloadHandler.text != null && request.downloadHandler.text != "")
                            {
                                try
                                {
                                    JsonData result = JsonMapper.ToObject(request.downloadHandler.text);
                                    // Expects a JSON object with an "addrs" array and a "ttl"
                                    // number, and uses the first address. A missing key throws
                                    // inside the try and leads to a null address.
                                    if (result["addrs"].Count > 0)
                                    {
                                        httpDnsIP = result["addrs"][0].ToString();
                                        ttl = result["ttl"].ToInt();

                                        httpDnsAddress = replaceStr + httpDnsIP + childDomain;

                                        // The only place the caches are written, so failed lookups
                                        // never replace a previously cached IP.
                                        cacheIP[domainName] = httpDnsIP;

                                        cacheTtl[domainName] = ttl;

                                        cacheLastRequestTime[domainName] = Time.realtimeSinceStartup;

                                        NtDRPF.SendHttpDNSLog("解析" + originalDomain + "之后得到的地址是：" + httpDnsAddress);
                                    }
                                    else
                                    {
                                        httpDnsAddress = null;                                 
                                    }
                                }
                                catch (Exception e)
                                {
                                    NtDRPF.SendHttpDNSLog("解析出现的异常：" + e.ToString());
                                    httpDnsAddress = null;
                                }

                                // The network state is recorded for any non-empty body, even one
                                // that failed to parse.
                                Cute.Toolbox.DeviceManager.GeDeviceInfo();
                                oldNetworkState = Cute.Toolbox.DeviceManager.GetNetworkState();
                            }
                            else
                            {
                                httpDnsAddress = null;
                            }
                        }
                        else
                        {
                            httpDnsAddress = null;
                        }

                        request.Dispose();
                    }

                    if (callBack != null)
                    {
                        // The callback runs before isConnecting is cleared, so while it runs,
                        // DomainName and GetHttpDnsAddrs still belong to this resolution.
                        callBack.Call();
                    }

                    isConnecting = false;
                }
            }
        }

        /// <summary>
        /// Decodes base64 text into a string using the named encoding; if that encoding cannot be
        /// used, the original input is returned unchanged.
        /// </summary>
        string DecodeBase64(string code_type, string code)
        {
            string decode = "";
            byte[] bytes = Convert.FromBase64String(code);
            try
            {
                decode = Encoding.GetEncoding(code_type).GetString(bytes);
            }
            catch
            {
                decode = code;
            }
            return decode;
        }

        /// <summary>
        /// Returns the shared result of the latest resolution; read it inside the callback, before
        /// another parse can overwrite it.
        /// </summary>
        public string GetHttpDnsAddrs()
        {
            return httpDnsAddress;
        }

        /// <summary>
        /// Empties all three caches when the component is destroyed.
        /// </summary>
        void OnDestroy()
        {
            cacheIP.Clear();
            cacheTtl.Clear();
            cacheLastRequestTime.Clear();
        }

        public class BypassCertificate : UnityEngine.Networking.CertificateHandler {
            protected override bool ValidateCertificate(byte[] certificateData) {
                return true;
            }
        }
    }
}

/*
 * Posts one log entry, made of a key and a message, to the server's payment log API. The response
 * is handled only by the base class.
 */
using UnityEngine;
using LitJson;

namespace Cute
{
    /// <summary>ログ情報送信API  </summary>
    public class PaymentSendLogTask : NetworkTask
    {
        private CuteNetworkDefine.ApiType apiType = CuteNetworkDefine.ApiType.PaymentSendLog;

        public override string Url
        {
            get
            {
                return string.Format ("{0}{1}", CustomPreference.GetApplicationServerURL (), CuteNetworkDefine.ApiUrlList [apiType]);
            }
        }
           
        public void SetParameter(string logKey , string logMessage)
        {
            PaymentSendLogParams param = new PaymentSendLogParams ();
            param.log_key = logKey;
            param.log_message = logMessage;
            // Each call builds a new parameter object, so nothing from an earlier call remains.
            Params = param;
        }

        protected override int Parse()
        {
            // Adds nothing to the base parse and returns its result code unchanged.
            return base.Parse ();
        }

    }

    /// <summary>ログ情報 </summary>
    public class PaymentSendLogParams : PostParams
    {
        public string log_key = "";
        public string log_message = "";
    }
}

using Cute;
using LitJson;
using UnityEngine;
using Wizard.Network;
using Wizard.RestAPI;

namespace Wizard
{
    /// <summary>
    /// 送信パラメータ基底
    /// </summary>
    public class BaseParam : Cute.PostParams
    {

    }
}

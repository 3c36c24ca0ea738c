using Cute;
using LitJson;
using UnityEngine;

namespace Wizard
{
    /// <summary>
    /// 送信パラメータ基底
    /// </summary>
    public class BaseParam : Cute.PostParams
    {

    }
}

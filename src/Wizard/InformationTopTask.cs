/*
 * Sets up the top-page information request. SetParameter assigns an empty parameter object. Parse
 * stores nothing of its own and returns the base result whether or not it equals 1.
 */
using Cute;
using LitJson;
using System;
using UnityEngine;
using Wizard;

namespace Wizard
{
    /// <summary>
    /// トップお知らせ情報取得
    /// </summary>
    public class InformationTopTask : BaseTask
    {
        
        public InformationTopTask()
        {
            type = ApiType.Type.InformationTop;
        }

        public void SetParameter()
        {
            var param = new InformationTopTaskParam();
            Params = param;
        }
        
        protected override int Parse()
        {
            var result = base.Parse();
            if (result != 1) { return result; }
                
            return result;
        }

        public class InformationTopTaskParam : BaseParam
        {

        }

    }
    
}

/*
 * Submits a serial code entered on the my page. After a result of 1, Parse sets IsComplete from
 * the response's is_complete flag. On other results IsComplete keeps its previous value, which is
 * false for a new task.
 */
namespace Wizard
{
    using System;
    using LitJson;

    /// <summary>
    /// 認証コードチェック
    /// </summary>
    public class MyPageCodeInputTask : BaseTask
    {
        /// <summary>
        /// 入力時の報酬受取り完了しているか
        /// </summary>
        public bool IsComplete { get; private set; }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public MyPageCodeInputTask()
        {
            type = ApiType.Type.MyPageCodeInput;
        }

        public void SetParameter(string inCode)
        {
            var param             = new MyPageCodeInputTaskParam();
            param.serial_code     = inCode;
            Params         = param;
        }

        protected override int Parse()
        {
            var ret = base.Parse();
            if(ret != 1) { return ret; }

            IsComplete   = ResponseData["data"]["is_complete"].ToBoolean();

            return ret;
        }

        public class MyPageCodeInputTaskParam : BaseParam
        {
            public string serial_code;
        }
    }
}

using Cute;
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using Wizard;
using Wizard.Battle;

namespace Wizard.Battle.View.Vfx
{
    public class VfxMgr
    {
        private static bool isRegisteredVfxNull = false;

        // Vfxの時間、再生状況をチェックするために使用する変数
        private float _lastVfxCheckTime;
        // 最後に保存したVfxのTree情報（ロックしているかのチェック用）
        private string _lastVfxTree;
        // 前回保存したVfxのTreeがないときにチェックする時間
        private const float TIME_UNTIL_VFX_CHECK = 5.0f;
        // 何秒以上再生し続けるとログを保存するか
        private const float TIME_UNTIL_VFX_LOG = 10.0f;
        // ロックしているVFxのログ（同じログが保存されないように）
        private string _loggedString = null;

        private const int VfxListMaxStrLength = 50;

        private List<VfxBase> vfxList = new List<VfxBase>();
        private readonly List<VfxBase> addedVfxList = new List<VfxBase>();
        private readonly SequentialVfxPlayer _sequentialVfxPlayer = SequentialVfxPlayer.Create();

        private List<IEffectVfx> effectVfxList = new List<IEffectVfx>();


        public VfxMgr()
        {
            isRegisteredVfxNull = false;
            _lastVfxCheckTime = Time.time;
            _lastVfxTree = null;
            _loggedString = null;
        }

        public virtual void Update(float dt)
        {
            vfxList.AddRange(addedVfxList);
            addedVfxList.Clear();

            if (vfxList.Count > 0)
            {
                List<VfxBase> removeList = new List<VfxBase>();

                foreach (var val in vfxList)
                {
                    val.Update(dt, effectVfxList);

                    if (val.IsEnd)
                    {
                        removeList.Add(val);
                        CheckAndAddEffectVfxList(val, effectVfxList);

                        // Vfx更新
                        _lastVfxCheckTime = Time.time;
                        _lastVfxTree = null;
                    }
                }

                foreach (var val in removeList)
                {
                    vfxList.Remove(val);
                }
            }

            // UpdateEffectVfx
            foreach (IEffectVfx val in effectVfxList)
            {
                val.UpdateEffect();
            }

            // EffectVfxの削除
            effectVfxList.RemoveAll(v => v.IsEffectEnd);

            // Vfx更新
            _sequentialVfxPlayer.Update(dt, effectVfxList);

            // Vfxチェック
            if (_lastVfxTree == null)
            {
                // 前回のVfxのTree情報が取れない場合は再度取ってくる
                if (Time.time - _lastVfxCheckTime > TIME_UNTIL_VFX_CHECK) _lastVfxTree = GetPlayingVfxListString();
            }
            else
            {
                // 前回のVfxのTree情報が取れた場合はそれと比較する
                if (Time.time - _lastVfxCheckTime > TIME_UNTIL_VFX_LOG)
                {
                    // 現在のVfxのTreeを取得
                    var currentStr = GetPlayingVfxListString();

                    // 止まっている かつ ログに保存していないVfxの場合に保存
                    if (!string.IsNullOrEmpty(currentStr) && currentStr == _lastVfxTree)
                    {
                        if (_loggedString != currentStr)
                        {
                            LocalLog.AccumulateLastTraceLog("Vfx Locked :\n" + currentStr);
                            _loggedString = currentStr;
                        }
                    }
                    else
                        _lastVfxTree = currentStr;

                    _lastVfxCheckTime = Time.time;
                }
            }
        }


        public virtual void Cancel()
        {
            _sequentialVfxPlayer.Cancel();
        }

        public void Dispose()
        {
            foreach (IEffectVfx val in effectVfxList)
            {
                val.DestroyEffect();
            }
            effectVfxList.Clear();
        }


        public virtual bool IsEnd => _sequentialVfxPlayer.IsEnd;

        public virtual void RegisterImmediateVfx<T>(T vfx) where T : VfxBase
        {
            if (BattleManagerBase.IsForecast) return;

            addedVfxList.Add(vfx);
            try
            {
                vfx.Play();
            }
            catch (Exception ex)
            {
#if !RELEASE
                Debug.LogError("VfxMgr.RegisterImmediateVfx()でエラー発生\n" + ex.Message);
#endif
            }
        }

        public virtual void RemoveImmediateVfx(VfxBase vfx)
        {
            addedVfxList.Remove(vfx);
            vfxList.Remove(vfx);
        }

        public virtual void RegisterSequentialVfx<T>(T vfx) where T : VfxBase
        {
            _sequentialVfxPlayer.Register(vfx);
        }

        public static void CheckAndAddEffectVfxList(VfxBase vfx, List<IEffectVfx> effectVfxList)
        {
            if (vfx == null && !isRegisteredVfxNull)
            {
                isRegisteredVfxNull = true;
                LocalLog.AccumulateTraceLog("CAUTION! registered vfx is null!");
            }

            var effectVfx = vfx as IEffectVfx;
            if (effectVfx == null)
            {
                return;
            }

            if (effectVfxList.Contains(effectVfx))
            {
                return;
            }
            effectVfxList.Add(effectVfx);
        }

        public List<string> GetSequentialVfxPlayerNames()
        {
            return _sequentialVfxPlayer.GetVfxNames();
        }

        public Queue<VfxBase> GetSequentialVfxQueues()
        {
            return _sequentialVfxPlayer.GetVfxQueue();
        }

        /// <summary>
        /// 再生中のVfxリストの文字列で返す
        /// </summary>
        /// <returns></returns>
        public string GetPlayingVfxListString()
        {
            var result = "";
            RecursiveAddPlayingVfxString(new List<bool> { true }, _sequentialVfxPlayer.GetCurrentVfxAsList(), ref result);
            var immediateVfxs = GetImmediateVfxListString();
            if (immediateVfxs == string.Empty) return result;
            else return result + "\n[ImmediateVfx]\n" + immediateVfxs;
        }

        public string GetImmediateVfxListString()
        {
            var result = "";
            RecursiveAddPlayingVfxString(new List<bool> { true }, vfxList, ref result);
            return result;
        }

        /// <summary>
        /// 指定の型のVfxリストを返します。
        /// </summary>
        /// <typeparam name="Type"></typeparam>
        /// <returns></returns>
        public List<VfxBase> GetVfxList<Type>()
        {
            var result = new List<VfxBase>();
            for (int i = 0; i < vfxList.Count; i++)
            {
                if (vfxList[i] is Type)
                {
                    result.Add(vfxList[i]);
                }
            }
            return result;
        }

        private string GetVfxName(VfxBase vfx)
        {
            var name = vfx.GetType().ToString();
            int index = name.LastIndexOf('.');
            if (index >= 0)
            {
                name = name.Substring(index + 1);
            }
            return name;
        }


        private void RecursiveCommon(List<bool> hasChildList, VfxBase vfx, bool isLast, ref string result)
        {
            var strJustBeforeName = "";
            var strLength = 0;
            for (int i = 0; i < hasChildList.Count - 1; i++)
            {
                if (hasChildList[i])
                {
                    strJustBeforeName += "│";
                    strLength++;
                }
                else
                {
                    strJustBeforeName += "  ";
                }
            }
            if (hasChildList.Count > 0)
            {
                if (isLast)
                {
                    strJustBeforeName += "└";
                    strLength++;
                    hasChildList[hasChildList.Count - 1] = false;
                }
                else
                {
                    strJustBeforeName += "├";
                    strLength++;
                }
            }
            strJustBeforeName += GetVfxName(vfx);
            result += strJustBeforeName + "\n";
        }

        private void LoadVfxLog()
        {
            // ロードしている、またはロードが終わってないVfxの一覧
            var loadingVfxListStr = new StringBuilder();
            var currentVfxListtr = new StringBuilder();
            var allVfxList = new List<VfxBase>();
            var allCurrentVfxList = new List<VfxBase>();

            GetAllVfx(_sequentialVfxPlayer.GetAllVfxAsList(), ref allVfxList);
            GetAllCurrentVfx(_sequentialVfxPlayer.GetCurrentVfxAsList(), ref allCurrentVfxList);

            for (int i = 0, count = allVfxList.Count; i < count; i++)
            {
                RecordAllLoadVfxLog(allVfxList[i], ref loadingVfxListStr);
            }
            for (int i = 0; i < allCurrentVfxList.Count; i++)
            {
                RecordAllLoadVfxLog(allCurrentVfxList[i], ref currentVfxListtr);
            }

            if (!String.IsNullOrEmpty(loadingVfxListStr.ToString()))
            {
                LocalLog.AccumulateLastTraceLog("VfxLoading : " + loadingVfxListStr.ToString());
                if (loadingVfxListStr.ToString() == currentVfxListtr.ToString())
                {
                    // 被りを制限
                    currentVfxListtr.Clear();
                    currentVfxListtr.Append("equal to VfxLoading");
                }
                LocalLog.AccumulateLastTraceLog("CurrentVfxLoading : " + currentVfxListtr.ToString());
                LocalLog.RecordMemoryOnLastTurnLog();
            }
        }

        private void RecordAllLoadVfxLog(VfxBase vfx, ref StringBuilder loadingVfxListStr)
        {
            RecordLoadVfxLog(vfx, ref loadingVfxListStr);

            var loadingVfx = vfx as VfxWithLoading;
            if (loadingVfx == null) return;

            var waitVfx = loadingVfx.LoadingVfx;
            if (waitVfx == null) return;

            RecordLoadVfxLog(waitVfx, ref loadingVfxListStr);

            var loading2Vfx = waitVfx as VfxWithLoading;
            if (loading2Vfx != null)
            {
                if (loading2Vfx.LoadingVfx != null)
                {
                    RecordLoadVfxLog(loading2Vfx.LoadingVfx, ref loadingVfxListStr);
                }
                return;
            }

            var parallel = waitVfx as ParallelVfxPlayer;
            if (parallel != null)
            {
                var list = parallel.GetVfxList();
                for (int i = 0; i < list.Count; i++)
                {
                    RecordLoadVfxLog(list[i], ref loadingVfxListStr);
                }
                return;
            }
        }

        private void RecordLoadVfxLog(VfxBase vfx, ref StringBuilder loadingVfxListStr)
        {

            var waitLoadEffectAndSetSeVfx = vfx as WaitLoadEffectAndSetSeVfx;
            if (waitLoadEffectAndSetSeVfx != null)
            {
                loadingVfxListStr.Append(CreateLoadVfxLog("WaitLoadEffectAndSetSeVfx", waitLoadEffectAndSetSeVfx, waitLoadEffectAndSetSeVfx.FileName));
                return;
            }

            var waitLoadVfx = vfx as WaitLoadResourceVfx;
            if (waitLoadVfx != null)
            {
                var list = waitLoadVfx.ResourcePaths;
                for (int i = 0; i < list.Count; i++)
                {
                    loadingVfxListStr.Append(CreateLoadVfxLog("WaitLoadResourceVfx", waitLoadVfx, list[i]));
                }
                return;
            }

            var loadAndPlayVfx = vfx as LoadAndPlayEffectVfx;
            if (loadAndPlayVfx != null)
            {
                loadingVfxListStr.Append(CreateLoadVfxLog("LoadAndPlayEffectVfx", loadAndPlayVfx, loadAndPlayVfx.LoadFileName));
                return;
            }

            var waitEffectVfx = vfx as SkillBase.WaitEffectLoadVfx;
            if (waitEffectVfx != null)
            {
                loadingVfxListStr.Append(CreateLoadVfxLog("WaitEffectLoadVfx", waitEffectVfx, waitEffectVfx.EffectPath));
                return;
            }
        }

        private string CreateLoadVfxLog(string vfxName, VfxBase targetVfx, string loadingFilePath)
        {
            return (targetVfx.IsEnd ? vfxName + " isEnd": vfxName) +":"+loadingFilePath+" ";
        }

        private void GetAllVfx(List<VfxBase> vfxList, ref List<VfxBase> result)
        {
            for (int i = 0; i < vfxList.Count; i++)
            {
                var vfx = vfxList[i];
                result.Add(vfx);
                if (vfx is SequentialVfxPlayer)
                {
                    GetAllVfx(((SequentialVfxPlayer)vfx).GetAllVfxAsList(), ref result);
                }
                else if (vfx is ParallelVfxPlayer)
                {
                    GetAllVfx(((ParallelVfxPlayer)vfx).GetVfxList(), ref result);
                }
            }
        }

        private void GetAllCurrentVfx(List<VfxBase> vfxList, ref List<VfxBase> result)
        {
            for (int i = 0; i < vfxList.Count; i++)
            {
                var vfx = vfxList[i];
                result.Add(vfx);
                if (vfx is SequentialVfxPlayer)
                {
                    GetAllVfx(((SequentialVfxPlayer)vfx).GetCurrentVfxAsList(), ref result);
                }
                else if (vfx is ParallelVfxPlayer)
                {
                    GetAllVfx(((ParallelVfxPlayer)vfx).GetVfxList(), ref result);
                }
            }
        }

        private void RecursiveAddPlayingVfxString(List<bool> hasChildList, List<VfxBase> vfxList, ref string result)
        {
            for (int i = 0; i < vfxList.Count; i++)
            {
                var vfx = vfxList[i];
                var isLast = (i == vfxList.Count - 1);
                RecursiveCommon(hasChildList, vfx, isLast, ref result);

                if (vfx is SequentialVfxPlayer)
                {
                    hasChildList.Add(true);
                    RecursiveAddPlayingVfxString(hasChildList, ((SequentialVfxPlayer)vfx).GetCurrentVfxAsList(), ref result);
                    hasChildList.RemoveAt(hasChildList.Count - 1);
                }
                else if (vfx is ParallelVfxPlayer)
                {
                    hasChildList.Add(true);
                    RecursiveAddPlayingVfxString(hasChildList, ((ParallelVfxPlayer)vfx).GetVfxList(), ref result);
                    hasChildList.RemoveAt(hasChildList.Count - 1);
                }
            }
        }

        /// <summary>
        /// 現在再生しているカードに触れない演出をキャンセル
        /// </summary>
        public void ResetCanNotTouchCardVfx()
        {
            for (int i = 0; i < vfxList.Count; i++)
            {
                VfxBase vfx = vfxList[i];
                if (vfx is CanNotTouchCardVfx)
                {
                    ((CanNotTouchCardVfx)vfx).End(false);
                }
            }
        }

        public void Clear()
        {
            this._sequentialVfxPlayer.Clear();
        }
    }
}

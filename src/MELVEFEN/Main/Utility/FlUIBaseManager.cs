/*
 * Keeps a registry of FlUIBase objects, drives their per-frame update and records which of them
 * are running an action. Duplicates are refused, and every add, remove and OptimizeAll prunes
 * entries whose motion chain has lost its objects. Update, called each frame by the input manager,
 * rebuilds the action list that IsExecutingAction consults.
 */
using System.Collections.Generic;
using UnityEngine;

namespace MELVEFEN.Main.Utility
{
    public class FlUIBaseManager
    {
        // UI基礎スクリプトリスト
        private List<FlUIBase> _uiBaseList;

        // UI基礎スクリプトのオプチマイズ用一時リスト
        private List<FlUIBase> _tempList;

        // アクション実行中のUI基礎スクリプトリスト
        private List<FlUIBase> _uiBaseWithActionList;

        // UI基礎スクリプトリスト取得プロパティ
        public List<FlUIBase> UIBaseList
        {
            get { return _uiBaseList; }
        }



        // コンストラクタ
        public FlUIBaseManager()
        {
            _uiBaseList = new List<FlUIBase>();
            _tempList = new List<FlUIBase>();
            _uiBaseWithActionList = new List<FlUIBase>();
        }



        // オブジェクトを追加する
        public void AddObject(FlUIBase target)
        {
            // Duplicates are refused by the == check in ExistObject, so each registered UI base is
            // updated at most once per frame.
            if(ExistObject(target))
            {
                return;
            }
            _uiBaseList.Add(target);
            // Each add also prunes invalid entries, which removes the new target straight away if
            // its motion chain is incomplete.
            Optimize();
        }

        // オブジェクトが管理されているかどうか
        public bool ExistObject(FlUIBase target)
        {
            foreach(FlUIBase uiBase in _uiBaseList)
            {
                if(uiBase == target)
                {
                    return true;
                }
            }
            return false;
        }

        // オブジェクトから削除する
        public void RemoveObject(FlUIBase target)
        {
            if(!ExistObject(target))
            {
                return;
            }
            _uiBaseList.Remove(target);
            target = null;
            Optimize();
        }

        // 全体最適化
        public void OptimizeAll()
        {
            Optimize();
            _uiBaseWithActionList.Clear();
        }

        // 最適化
        void Optimize()
        {            
            // An entry survives only if uiBase, Motion, Motion.GameObject, Motion.Root and
            // Root.gameObject are all non-null. Survivors keep their order, and _tempList is
            // emptied afterwards so it holds no references between calls.
            _tempList.Clear();
            foreach(FlUIBase uiBase in _uiBaseList)
            {
                if(uiBase != null &&
                   uiBase.Motion != null &&
                   uiBase.Motion.GameObject != null &&
                   uiBase.Motion.Root != null &&
                   uiBase.Motion.Root.gameObject != null)
                {
                    _tempList.Add(uiBase);
                }
            }
            _uiBaseList.Clear();
            foreach(FlUIBase uiBase in _tempList)
            {
                _uiBaseList.Add(uiBase);
            }
            _tempList.Clear();
        }

        // UI更新
        public void Update()
        {
            // The action list is rebuilt from scratch every frame, so it reflects only the most
            // recent Update.
            _uiBaseWithActionList.Clear();
            for(int i = 0; i < _uiBaseList.Count; ++i)
            {
                if(_uiBaseList[i] != null)
                {
                    // ForceUpdateStart and ForceUpdateEnd bracket each entry even when manual
                    // update mode skips Update(true).
                    _uiBaseList[i].ForceUpdateStart();

                    // もしUI手動更新でなければ通常更新を行う
                    if (!FlInputManager.Instance.EnableUIManualUpdate)
                    {
                        _uiBaseList[i].Update(true);
                    }
                    
                    if(_uiBaseList[i].ExecuteActionFlag)
                    {
                        _uiBaseWithActionList.Add(_uiBaseList[i]);
                    }
                    
                    _uiBaseList[i].ForceUpdateEnd();
                }
            }
        }

        // 指定したUI基礎以外がアクションを行っているかどうか
        public bool IsExecutingAction(FlUIBase target)
        {
            // Counts acting UI bases other than target. With [A, B] and target A the count is 1,
            // so the result is true; with [A] alone it is 0, so false. After OptimizeAll clears
            // the list, this returns false until the next Update.
            int uiBaseWithActionCount = _uiBaseWithActionList.Count;
            for(int i = 0; i < _uiBaseWithActionList.Count; ++i)
            {
                if(_uiBaseWithActionList[i] == target)
                {
                    uiBaseWithActionCount--;
                    break;
                }
            }
            if(uiBaseWithActionCount > 0)
            {
                return true;
            }
            return false;
        }
    }
}

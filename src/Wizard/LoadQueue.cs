/*
 * Runs queued load jobs one at a time. LoadNext pops the head, fires OnStart, and asks
 * ResourcesManager to load its paths. EndOneLoad then fires OnEnd and chains to the next job.
 * _state says whether that chain is running, while PauseLoad and Clear only set flags that
 * EndOneLoad acts on once the in-flight job finishes.
 */
using System.Collections.Generic;
using System.Linq;
using static Cute.Toolbox;

namespace Wizard
{
    public class LoadQueue
    {
        /* メンバー定義 */
        // 読み込むデータ定義
        private class Data
        {
            public string ID { get; private set; }
            public List<string> PathList { get; set; }
            public Callback OnStart { get; set; }
            public Callback OnEnd { get; set; }

            public Data(string id, List<string> pathList, Callback onStart, Callback onEnd)
            {
                this.ID = id;
                this.PathList = pathList;
                this.OnStart = onStart;
                this.OnEnd = onEnd;
            }
        }
        public delegate void Callback(string id);
        enum State
        {
            IDLE,   //待機中
            LOAD,   //読み込み中
        }

        /* メンバー */
        readonly List<Data> _loadList = new List<Data>();
        State _state = State.IDLE;


        /* プロパティ */
        public bool IsChangingPauseLoad { get; private set; }   //読み込み中の物を読み込み完了後に停止する処理中
        public bool IsClearing { get; private set; }            //クリア中
        /// <summary>
        /// A job being loaded is already out of _loadList, so an empty list alone does not mean
        /// nothing is running.
        /// </summary>
        public bool IsEmpty { get { return _loadList.Count <= 0 && _state == State.IDLE; } }


        /* 公開関数 */
        //先頭へ追加
        public void AddToFirst(string id, List<string> pathList, Callback onStart, Callback onEnd) { Add(true, id, pathList, onStart, onEnd); }
        //末尾へ追加
        public void AddToLast(string id, List<string> pathList, Callback onStart, Callback onEnd) { Add(false, id, pathList, onStart, onEnd); }
        /// <summary>
        /// Any queued entry with the same ID is dropped first, so a valid ID is queued at most
        /// once. The job already loading is not in the list and is unaffected, and null or empty
        /// IDs skip removal.
        /// </summary>
        public void Add(bool isFirst, string id, List<string> pathList, Callback onStart, Callback onEnd)
        {
            // 同じID削除
            Remove(id);

            var data = new Data(id, pathList, onStart, onEnd);
            if (isFirst)
            {
                _loadList.Insert(0, data);
            }
            else
            {
                _loadList.Add(data);
            }
        }
        
        // 削除
        public bool Remove(string id)
        {
            if (false == IsValidId(id))
            {
                return false;
            }
            return 0 < _loadList.RemoveAll(x => x.ID == id);
        }

        public void StartLoad()
        {
            // Clearing the flag even while already loading cancels a pending pause, so the running
            // chain carries on past the current job.
            IsChangingPauseLoad = false;
            if (_state == State.LOAD)
            {
                return;
            }

            _state = State.LOAD;
            LoadNext();
        }

        // 読み込み
        void LoadNext()
        {
            if (_loadList.Count <= 0)
            {
                _state = State.IDLE;
                return;
            }

            var data = _loadList[0];
            // The job leaves the list before its callbacks run.
            _loadList.RemoveAt(0);

            // 読み込み開始通知
            data.OnStart?.Invoke(data.ID);

            // ●Assetの読み込み管理
            if (data.PathList != null)
            {
                // The filtered list is stored back so a clear's RemoveAssetGroup removes exactly
                // the paths that were requested.
                var pathList = data.PathList = data.PathList.Where(path => !string.IsNullOrEmpty(path)).ToList();
                if (pathList.Count > 0)
                {
                    ResourcesManager.StartCoroutine_LoadAssetGroupAsync(pathList, () =>
                        {
                            EndOneLoad(data);
                        },
                        true
                        );                    
                    return;
                }
            }

            // Jobs with no usable paths finish inside this call, so their OnEnd fires before
            // LoadNext returns.
            EndOneLoad(data);
        }

        void EndOneLoad(Data data)
        {
            // A clear during loading skips OnEnd, unloads this job's assets and leaves the queue
            // stopped.
            if (IsClearing)
            {
                _state = State.IDLE;
                IsClearing = false;

                // 登録したアセットを削除
                if (data.PathList != null)
                {
                    ResourcesManager.RemoveAssetGroup(data.PathList);
                }
                return;
            }

            // A pause lets the current job report OnEnd but starts nothing further. The queue is
            // kept, and StartLoad resumes it.
            if(IsChangingPauseLoad)
            {
                _state = State.IDLE;
                IsChangingPauseLoad = false;

                data.OnEnd?.Invoke(data.ID);
                return;
            }

            data.OnEnd?.Invoke(data.ID);
            // A clear requested from OnEnd has nothing in flight, so it is already complete.
            IsClearing = false;
            LoadNext();
        }

        public void PauseLoad()
        {
            if (_state != State.LOAD)
                return;

            IsChangingPauseLoad = true;
        }

        public void Clear()
        {
            _loadList.Clear();

            // When idle, emptying the list is the whole clear. The flag is only needed to deal
            // with a job still in flight.
            if (_state != State.LOAD)
                return;

            IsClearing = true;
        }

        /* 非公開関数 */
        //有効なIDか調べる
        static bool IsValidId(string id)
        {
            //Nullかどうか
            return !string.IsNullOrEmpty(id);
        }
    }
}

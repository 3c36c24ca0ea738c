/*
 * Stores a hash per name in a LocalSqliteKVS opened at the given path, mostly by passing calls
 * through to it. Bulk deletes run inside one transaction and then call Optimize. After Dispose,
 * _kvs is null, so calling any other member throws NullReferenceException.
 */
using System;
using System.Collections.Generic;
using System.Collections.Generic;

namespace Cute
{
    public class ManifestDatahashKVS : ILocalKVS, IDisposable
    {

        protected LocalSqliteKVS _kvs;

        public ManifestDatahashKVS(string path)
        {
            _kvs = LocalSqliteKVS.Open(path, true);
        }

        /// <summary>
        /// Releases the store even when Dispose was never called explicitly.
        /// </summary>
        ~ManifestDatahashKVS()
        {
            Dispose();
        }

        public string savePath
        {
            get { return _kvs.savePath; }
        }

        /// <summary>
        /// Nulling the field makes a second call, such as the finalizer after an explicit Dispose,
        /// do nothing.
        /// </summary>
        public virtual void Dispose()
        {
            if (_kvs != null)
            {
                _kvs.Dispose();
                _kvs = null;
            }
        }

        /// <summary>
        /// A null from the store becomes "", so callers cannot tell a missing name from one stored
        /// with an empty hash.
        /// </summary>
        public string Get(string name)
        {
            string str = _kvs.Get(name);
            str = (str == null) ? "" : str;
            return str;
        }

        public void Set(string name, string hash)
        {
            _kvs.Set(name, hash);
        }

        /// <summary>
        /// Each pair is a separate Set outside any transaction; an empty dictionary returns at
        /// once.
        /// </summary>
        public void Set(System.Collections.Generic.Dictionary<string, string> _dictionary)
        {
            if (_dictionary.Count <= 0)
            {
                return;
            }

            foreach (System.Collections.Generic.KeyValuePair<string, string> dict in _dictionary)
            {
                Set(dict.Key, dict.Value);
            }
        }

        public void Delete(string name)
        {
            _kvs.Delete(name);
        }

        /// <summary>
        /// Optimize runs after the deletion.
        /// </summary>
        public void DeleteAll()
        {
            _kvs.DeleteAll();
            Optimize();
        }

        public void DisableCache()
        {
            _kvs.DisableCache();
        }

        /// <summary>
        /// An empty list skips both the transaction and Optimize; Optimize runs only after the
        /// transaction block returns.
        /// </summary>
        public void DeleteByList(List<string> _deleteList)
        {
            if (_deleteList.Count <= 0)
            {
                return;
            }
            Transaction(() =>
            {
                _deleteList.ForEach(Delete);
            });
            Optimize();
        }


        /// <summary>
        /// The prefix goes through EscapeLikePattern before % is appended, and the matching keys
        /// are collected first, then deleted inside one transaction.
        /// </summary>
        public void DeleteByPrefix(string prefix)
        {
            List<string> deleteList = _kvs.FindLike(_kvs.EscapeLikePattern(prefix) + "%");
            if (deleteList.Count > 0)
            {
                Transaction(() =>
                {
                    foreach (string d in deleteList)
                    {
                        Delete(d);
                    }
                });
                Optimize();
            }
        }

        public List<string> GetAll()
        {
            return _kvs.GetAll();
        }

        public List<string> FindLike(string patternEscaped)
        {
            return _kvs.FindLike(patternEscaped);
        }

        public string EscapeLikePattern(string patternNoEscape)
        {
            return _kvs.EscapeLikePattern(patternNoEscape);
        }

        public void Optimize()
        {
            _kvs.Optimize();
        }

        public void Transaction(Action block)
        {
            _kvs.Transaction(block);
        }
    }
}

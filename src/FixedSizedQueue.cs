/*
 * A ConcurrentQueue that keeps at most a given number of entries, dropping the oldest ones once
 * that number is passed.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;

/// <summary>
/// 制限サイズ(エントリー数) のキュー実装です。
/// このクラスは ConcurrentQueue をラップして Enqueue() で制限をチェックする実装です。
/// </summary>
/// <typeparam name="T"></typeparam>
public class FixedSizedQueue<T> : ConcurrentQueue<T> {
    private const int MIN_LIMIT = 1;
    protected int _limit;

    public FixedSizedQueue(int limit) {
        Initialize(limit);
    }

    /// <summary>
    /// The base copies the collection before the limit is checked, so a longer collection stays
    /// over the limit until the next Enqueue trims it.
    /// </summary>
    public FixedSizedQueue(int limit, IEnumerable<T> collection) : base(collection) {
        Initialize(limit);
    }

    /// <summary>
    /// Any limit below 1, zero or negative, throws ArgumentOutOfRangeException.
    /// </summary>
    protected void Initialize(int limit) {
        if (limit < MIN_LIMIT) {
            var message = string.Format("limit is not a positive value");
            throw new ArgumentOutOfRangeException(message);
        }
        _limit = limit;
    }

    /// <summary>
    /// The item is added first, then the oldest entries are removed until Count fits; with limit 3
    /// holding a, b, c, enqueuing d removes a.
    /// </summary>
    public void Enqueue(T item) {
        base.Enqueue(item);
        T dummy;
        while (Count > _limit && TryDequeue(out dummy)) ;
    }

    /// <summary>
    /// キュー全削除
    /// </summary>
    public void Clear() {
        T dummy;
        while (TryDequeue(out dummy)) ;
    }
}

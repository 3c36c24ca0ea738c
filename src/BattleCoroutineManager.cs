/*
 * Keeps registered enumerators in a first-in, first-out queue, created empty by the constructor
 * and appended to by SequentialRegister.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BattleCoroutineManager
{
    private Queue<IEnumerator> _sequentialEnumeratorQueue;

    public BattleCoroutineManager()
    {
        _sequentialEnumeratorQueue = new Queue<IEnumerator>();
    }

    public void SequentialRegister(IEnumerator enumerator)
    {
        _sequentialEnumeratorQueue.Enqueue(enumerator);

    }
}

/*
 * Wraps a Queue that, after each Enqueue, removes the oldest items until Count is at most Limit.
 * When UnityDestroy is set, each removed item has its DOTween tweens killed and is destroyed as a
 * Unity object.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class FixedSizedQueue<T>
{
    readonly Queue<T> q = new Queue<T>();

    public int Count
    {
        get => q.Count;
    }

    public Queue<T> Queue
    {
        get => q;
    }

    /// <summary>
    /// Limit defaults to 0, so until it is set, each Enqueue removes the item it just added.
    /// </summary>
    public int Limit { get; set; }
    public bool UnityDestroy { get; set; }

    public void Enqueue(T obj)
    {
        q.Enqueue(obj);
        lock (this)
        {
            while (q.Count > Limit)
            {
                var d = q.Dequeue();
                if (UnityDestroy)
                {
                    (d as GameObject).transform.DOKill(true);
                    UnityEngine.Object.Destroy(d as UnityEngine.Object);
                }
            }
        }
    }

    public T Peek()
    {
        return q.Peek();
    }

    public T Dequeue()
    {
        return q.Dequeue();
    }
}

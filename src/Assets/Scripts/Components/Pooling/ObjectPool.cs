/*
 * Holds one lazily created queue of reusable objects per type T and hands them out first in, first
 * out.
 */
#region Using Directives

using System;
using System.Collections.Generic;

#endregion

namespace WelmeVex.Components.Pooling
{
    public class ObjectPool<T> where T : class
    {
        private static  ObjectPool<T>   _instance;

        public Queue<T>                 Pool = new Queue<T>(40);

        public static ObjectPool<T> Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new ObjectPool<T>();
                }

                return _instance;
            }
        }

        /// <summary>
        /// Returns a queued object when there is one, otherwise the creator's result, and null if
        /// the queue is empty and creator is null.
        /// </summary>
        public T Pop(Func<T> creator)
        {
            T t = null;
            if (this.Pool.Count > 0)
            {
                t = this.Pool.Dequeue();
            }
            else if (creator != null)
            {
                t = creator();
            }

            return (t != null) ? t : null;
        }

        public T PopRegister(T t)
        {
            return t;
        }

        public void Push(T t)
        {
            // There is no duplicate check: pushing the same object twice lets two Pop calls return
            // it.
            this.Pool.Enqueue(t);
        }
    }
}

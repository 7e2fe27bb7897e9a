/*
 * Recycles LinkedListNode objects per component type, keeping spare nodes in a static list used as
 * a stack. The static constructor subscribes to "OnSceneReady", so every spare node is dropped
 * each time that event fires.
 */
using System.Collections.Generic;
using ZALVATIA;

namespace ZALVATIA
{
    public static class LinkedListPool<T> where T : UnityEngine.Component
    {
        private static LinkedList<T>        pool;
        private static EventSet.EventDelegate ave;

        static LinkedListPool()
        {
            pool = new LinkedList<T>();

            EventSet.EventDelegate inner = (obj, args) => {
                Cleanup();
            };
            EventManager.AddListener("OnSceneReady", inner);
        }

        /// <summary>
        /// Takes the most recently pushed node or allocates a new one. Either way the node is
        /// detached from any list and holds value.
        /// </summary>
        public static LinkedListNode<T> Pop(T value)
        {
            LinkedListNode<T> node = pool.First;
            if (node == null)
                return new LinkedListNode<T>(value);

            pool.RemoveFirst();
            node.Value = value;
            return node;
        }

        /// <summary>
        /// Detaches the node from any list and clears Value so the pool holds no component.
        /// </summary>
        public static void Push(LinkedListNode<T> node)
        {
            if (node.List != null)
                node.List.Remove(node);

            node.Value = null;
            pool.AddFirst(node);
        }

        private static void Cleanup()
        {
            pool.Clear();
        }
    }
}

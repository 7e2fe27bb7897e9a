/*
 * Walks a GameObject subtree depth-first with a callback that decides whether to descend into each
 * object's children. InvokeMethod uses that walk to call a named public method, via reflection, on
 * every component of a given type in the subtree. SendMessageAll instead broadcasts to every
 * active loaded GameObject.
 */
using System;
using System.Reflection;
using UnityEngine;

namespace ZALVATIA
{
    public class Hierarchy
    {
        public delegate Boolean HierarchyDelegate(GameObject obj);

        public Hierarchy()
        {
        }

        /// <summary>
        /// func runs on root before root is checked, so it must cope with a null or destroyed
        /// object. Returning false skips that object's whole subtree. Parents are visited before
        /// their children, in sibling order.
        /// </summary>
        public static void TraverseApplyFunctor(GameObject root, HierarchyDelegate func)
        {
            if (func(root) && root)
            {
                Transform rootTransform = root.transform;
                for(int i=0, imax=rootTransform.childCount; i<imax; ++i) {
                    Transform t = rootTransform.GetChild(i);
                    if(t) { 
                        TraverseApplyFunctor(t.gameObject, func);
                    }
                }
            }
        }

        /// <summary>
        /// DontRequireReceiver keeps objects without a matching method from raising errors.
        /// </summary>
        public static void SendMessageAll(string func, UnityEngine.Object msg)
        {
            var objects = GameObject.FindObjectsOfType(typeof(GameObject));
            foreach (GameObject gob in objects)
            {
                if (gob)
                {
                    gob.SendMessage(func, msg, SendMessageOptions.DontRequireReceiver);
                }
            }
        }

        public static void InvokeMethod<T>(GameObject root, string func, System.Object msg)
        {
            object[] msgArray = new object[] { msg };
            // GetMethod(func) finds a public method by name and throws AmbiguousMatchException if
            // overloads share that name. A null msg invokes with no arguments; otherwise msgArray
            // is passed, so the target must take zero or one parameter.
            HierarchyDelegate ihandler = delegate(GameObject obj)
            {
                Component[] mbs = obj.GetComponents(typeof(T));
                foreach (Component mb in mbs)
                {
                    if (mb)
                    {
                        Type type = mb.GetType();
                        MethodInfo method = type.GetMethod(func);
                        if (method != null)
                        {
                            if (msg == null)
                            {
                                method.Invoke(mb, null);
                            }
                            else
                            {
                                method.Invoke(mb, msgArray);
                            }
                        }
                    }
                }
                // Always returns true, so every descendant is visited.
                return true;
            };
            TraverseApplyFunctor(root, ihandler);
        }

        public static void InvokeMethod(GameObject root, string func, System.Object msg)
        {
            // Every component matches Component, Transform included.
            InvokeMethod<Component>(root, func, msg);
        }
    }
}

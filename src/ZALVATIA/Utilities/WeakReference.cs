/*
 * Wraps the non-generic WeakReference so callers read and write the target as T instead of object,
 * while the referent can still be collected.
 */
using System;


namespace ZALVATIA.Utilities
{
    public sealed class WeakReference<T> : WeakReference
    {
        public WeakReference(T target)
            : base(target)
        {
        }

        public WeakReference(T target, bool trackResurrection)
            : base(target, trackResurrection)
        {
        }

        public new T Target
        {
            // Each read casts the weakly held object back to T.
            get { return (T) base.Target; }
            set { base.Target = value; }
        }
    }
}

/*
 * Extension shortcuts for getting the ITimeModifier of a MonoBehaviour or GameObject. The plain
 * forms search the hierarchy on every call, while the TimeModifierRef forms reuse that reference's
 * cached result.
 */
using UnityEngine;

namespace ZALVATIA {

    public static class TimeModifierExtensions {

        public static ITimeModifier TimeModifier(this MonoBehaviour monoBehaviour) {
            // global:: is needed because these methods are themselves named TimeModifier.
            return global::TimeModifier.GetTimeModifier(monoBehaviour.gameObject);
        }

        public static ITimeModifier TimeModifier(this GameObject gameObject) {
            return global::TimeModifier.GetTimeModifier(gameObject);
        }

        public static ITimeModifier TimeModifier(this MonoBehaviour monoBehaviour, TimeModifierRef timeModifierRef) {
            return timeModifierRef.GetTimeModifier(monoBehaviour.gameObject);
        }

        public static ITimeModifier TimeModifier(this GameObject gameObject, TimeModifierRef timeModifierRef) {
            return timeModifierRef.GetTimeModifier(gameObject);
        }
    }
}

/*
 * Mask contract: alive and enabled flags, replacement materials handed out and released, and child
 * transform updates.
 */
using UnityEngine;

namespace SoftMasking{
    public interface ISoftMask{
        bool isAlive{get;}
        bool isMaskingEnabled{get;}
        Material GetReplacement(Material original);
        void ReleaseReplacement(Material replacement);
        void UpdateTransformChildren(Transform transform);
    }
}

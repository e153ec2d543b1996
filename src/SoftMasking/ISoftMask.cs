/*
 * Soft mask contract: reports liveness and masking, hands out and releases replacement materials,
 * updates transform children.
 */
namespace SoftMasking
{
    using UnityEngine;
    public interface ISoftMask
    {
        bool isAlive { get; }
        bool isMaskingEnabled { get; }

        Material GetReplacement(Material original);
        void ReleaseReplacement(Material replacement);
        void UpdateTransformChildren(Transform transform);
    }
}

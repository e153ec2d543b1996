// Stand-in for the Soft Mask plug-in (SoftMasking.SoftMask), plain: a component that masks nothing; graphics keep
// their own materials.
using UnityEngine;

namespace SoftMasking
{
    public class SoftMask : MonoBehaviour, ISoftMask
    {
        public bool isAlive
        {
            get { return this != null; }
        }

        public bool isMaskingEnabled
        {
            get { return isActiveAndEnabled; }
        }

        public Material GetReplacement(Material original)
        {
            return original;
        }

        public void ReleaseReplacement(Material replacement)
        {
        }

        public void UpdateTransformChildren(Transform transform)
        {
        }
    }
}

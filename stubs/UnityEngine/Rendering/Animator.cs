// Stand-in for the Unity engine (UnityEngine.Animator): no animation is played; parameters set on it are kept.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        private readonly Dictionary<string, int> _Integers = new Dictionary<string, int>();

        public void SetInteger(string name, int value) { _Integers[name] = value; }
    }
}

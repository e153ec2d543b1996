// Stand-in for the Unity engine (UnityEngine.YieldInstruction, Coroutine, WaitForSeconds, WaitForEndOfFrame,
// AsyncOperation): what a coroutine may yield; EnginePlayer resumes it. An AsyncOperation is finished by the
// stand-in that made it (isDone = true, on the loop).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour _Owner;
        internal readonly IEnumerator _Routine;
        internal readonly string _MethodName;
        internal readonly Stack<IEnumerator> _Stack = new Stack<IEnumerator>();
        internal object _Wait;
        internal int _YieldFrame;
        internal float _ResumeTime;
        internal bool _Done;

        internal Coroutine(MonoBehaviour aOwner, IEnumerator aRoutine, string aMethodName)
        {
            _Owner = aOwner;
            _Routine = aRoutine;
            _MethodName = aMethodName;
            _Stack.Push(aRoutine);
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float _Seconds;
        public WaitForSeconds(float seconds) { _Seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public class AsyncOperation : YieldInstruction
    {
        float _Progress;

        public bool isDone { get; internal set; }
        public float progress { get { return isDone ? 1f : _Progress; } internal set { _Progress = value; } }
    }
}

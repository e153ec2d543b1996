// Stand-in for the Unity engine's player loop (no Unity type; called by the player example and the tests):
// each Frame runs posted actions, advances Time by a fixed 1/30 s, then Start (before a script's first Update),
// Update, coroutines, LateUpdate, each enabled camera's Render (its scripts' OnPreCull / OnPostRender), OnGUI, WaitForEndOfFrame coroutines and
// the end-of-frame destroys. An exception in a message or coroutine is logged and the loop goes on, as in Unity.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
    public static class EnginePlayer
    {
        internal static readonly List<MonoBehaviour> _Behaviours = new List<MonoBehaviour>();
        internal static readonly List<Object> _PendingDestroys = new List<Object>();
        static readonly List<Coroutine> _Coroutines = new List<Coroutine>();
        static readonly ConcurrentQueue<Action> _Posted = new ConcurrentQueue<Action>();
        static readonly Dictionary<Tuple<Type, string, int>, MethodInfo> _Methods = new Dictionary<Tuple<Type, string, int>, MethodInfo>();
        static bool _QuitSent;

        public static bool QuitRequested { get; internal set; }
        // Run paces frames to the wall clock (one per deltaTime), so Time keeps up with real network replies.
        public static bool RealTime { get; set; } = true;

        // Thread-safe; the action runs at the start of the next Frame, on the loop's thread.
        public static void Post(Action aAction) { _Posted.Enqueue(aAction); }

        // A prefab asset: outside the scene, so its scripts get no messages until it is instantiated.
        public static GameObject CreatePrefab(string aName)
        {
            return new GameObject(aName) { _IsAsset = true };
        }

        // Runs frames until Application.Quit or maxFrames (0 or less: no limit); returns the frames run.
        public static int Run(int maxFrames)
        {
            var theClock = Stopwatch.StartNew();
            int theFrames = 0;
            while (!QuitRequested && (maxFrames <= 0 || theFrames < maxFrames)) {
                if (RealTime) {
                    var theWait = TimeSpan.FromSeconds(theFrames * Time.deltaTime) - theClock.Elapsed;
                    if (theWait > TimeSpan.Zero) Thread.Sleep(theWait);
                }
                Frame();
                theFrames++;
            }
            if (QuitRequested && !_QuitSent) {
                _QuitSent = true;
                foreach (var theBehaviour in _Behaviours.ToArray()) Send(theBehaviour, "OnApplicationQuit");
                PlayerPrefs.Save();
            }
            return theFrames;
        }

        public static void Frame()
        {
            for (int i = _Posted.Count; i > 0 && _Posted.TryDequeue(out var theAction); i--) {
                try { theAction(); } catch (Exception e) { Debug.LogException(e); }
            }
            Time.Advance();
            Input.NewFrame();
            foreach (var theBehaviour in _Behaviours.ToArray()) {
                if (theBehaviour._Started || theBehaviour._Destroyed || !theBehaviour._Awoken || !theBehaviour.isActiveAndEnabled) continue;
                theBehaviour._Started = true;
                if (Send(theBehaviour, "Start") is IEnumerator theRoutine) theBehaviour.StartCoroutine(theRoutine);
            }
            // This loop has no FixedUpdate step, while Unity sends FixedUpdate at the fixed
            // physics rate before Update.
            SendAll("Update");
            ResumeCoroutines(false);
            SendAll("LateUpdate");
            // Cameras render in the order FindObjectsOfType gives them, not sorted by depth as
            // Unity sorts them.
            foreach (var theCamera in Object.FindObjectsOfType<Camera>())
                if (theCamera.isActiveAndEnabled) theCamera.Render();
            // Only Layout and Repaint passes reach OnGUI here, while Unity also calls OnGUI for
            // each input event such as mouse and keyboard events.
            foreach (var theType in new[] { EventType.Layout, EventType.Repaint }) {
                Event.current = new Event { type = theType };
                SendAll("OnGUI");
            }
            Event.current = null;
            ResumeCoroutines(true);
            while (_PendingDestroys.Count > 0) {
                var theDestroys = _PendingDestroys.ToArray();
                _PendingDestroys.Clear();
                foreach (var theObject in theDestroys) Object.DestroyNow(theObject);
            }
        }

        // Destroys every object (with OnDisable / OnDestroy) and puts the stand-in's statics back to their defaults.
        public static void Reset()
        {
            foreach (var theGameObject in GameObject._All.ToArray())
                if (theGameObject.transform._Parent == null) theGameObject.DestroyTree();
            GameObject._All.Clear();
            _Behaviours.Clear();
            _Coroutines.Clear();
            _PendingDestroys.Clear();
            while (_Posted.TryDequeue(out _)) { }
            QuitRequested = false;
            _QuitSent = false;
            RealTime = true;
            Time.Reset();
            Input.Reset();
            Application.Reset();
            Screen.Reset();
            QualitySettings.Reset();
            Resources.Reset();
            PlayerPrefs.Reset();
            AndroidJavaObject.Calls.Clear();
            UniAndroidPermission.Reset();
            AssetBundle.Reset();
            Networking.UnityWebRequest.Hosts.Clear();
            RenderTexture.Reset();
            Shader.Reset();
            Event.current = null;
            GUIUtility.hotControl = 0;
        }

        static void SendAll(string aMessage)
        {
            foreach (var theBehaviour in _Behaviours.ToArray())
                if (theBehaviour._Started && !theBehaviour._Destroyed && theBehaviour.isActiveAndEnabled) Send(theBehaviour, aMessage);
        }

        internal static object Send(MonoBehaviour aBehaviour, string aMessage, params object[] aArguments)
        {
            var theMethod = FindMethod(aBehaviour.GetType(), aMessage, aArguments.Length);
            if (theMethod == null) return null;
            try {
                return theMethod.Invoke(aBehaviour, aArguments);
            } catch (TargetInvocationException e) {
                Debug.LogException(e.InnerException ?? e);
                return null;
            }
        }

        // An instance method of any access declared by the script or its base classes; aParameters -1: any count.
        internal static MethodInfo FindMethod(Type aType, string aName, int aParameters)
        {
            var theKey = Tuple.Create(aType, aName, aParameters);
            if (_Methods.TryGetValue(theKey, out var theMethod)) return theMethod;
            for (var theType = aType; theMethod == null && theType != null && theType != typeof(MonoBehaviour); theType = theType.BaseType)
                theMethod = theType.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == aName && (aParameters < 0 || m.GetParameters().Length == aParameters));
            return _Methods[theKey] = theMethod;
        }

        internal static Coroutine StartCoroutine(MonoBehaviour aOwner, IEnumerator aRoutine, string aMethodName)
        {
            if (aRoutine == null) {
                Debug.LogError("Coroutine couldn't be started: the routine is null.");
                return null;
            }
            if (!aOwner.gameObject.activeInHierarchy) {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + aOwner.name + "' is inactive!");
                return null;
            }
            var theCoroutine = new Coroutine(aOwner, aRoutine, aMethodName);
            _Coroutines.Add(theCoroutine);
            Step(theCoroutine);
            return theCoroutine;
        }

        internal static void StopCoroutines(MonoBehaviour aOwner, Func<Coroutine, bool> aMatch)
        {
            foreach (var theCoroutine in _Coroutines.ToArray())
                if (theCoroutine._Owner == (object)aOwner && aMatch(theCoroutine)) Finish(theCoroutine);
        }

        static void Finish(Coroutine aCoroutine)
        {
            aCoroutine._Done = true;
            _Coroutines.Remove(aCoroutine);
        }

        // Runs the coroutine to its next yield; a yielded IEnumerator runs nested, its parent going on once it ends.
        static void Step(Coroutine aCoroutine)
        {
            while (!aCoroutine._Done) {
                if (aCoroutine._Stack.Count == 0) {
                    Finish(aCoroutine);
                    return;
                }
                var theTop = aCoroutine._Stack.Peek();
                bool theMoved;
                try {
                    theMoved = theTop.MoveNext();
                } catch (Exception e) {
                    Debug.LogException(e);
                    Finish(aCoroutine);
                    return;
                }
                if (aCoroutine._Done) return;
                if (!theMoved) {
                    aCoroutine._Stack.Pop();
                    continue;
                }
                var theYield = theTop.Current;
                if (theYield is IEnumerator theNested) {
                    aCoroutine._Stack.Push(theNested);
                    continue;
                }
                aCoroutine._Wait = theYield;
                aCoroutine._YieldFrame = Time.frameCount;
                if (theYield is WaitForSeconds theSeconds) aCoroutine._ResumeTime = Time.time + theSeconds._Seconds;
                return;
            }
        }

        static void ResumeCoroutines(bool aEndOfFrame)
        {
            foreach (var theCoroutine in _Coroutines.ToArray())
                if (!theCoroutine._Done && IsReady(theCoroutine, aEndOfFrame)) Step(theCoroutine);
        }

        static bool IsReady(Coroutine aCoroutine, bool aEndOfFrame)
        {
            var theWait = aCoroutine._Wait;
            if (theWait is WaitForEndOfFrame) return aEndOfFrame;
            if (aEndOfFrame || Time.frameCount <= aCoroutine._YieldFrame) return false;
            if (theWait is WaitForSeconds) return Time.time >= aCoroutine._ResumeTime;
            if (theWait is Coroutine theInner) return theInner._Done;
            if (theWait is AsyncOperation theOperation) return theOperation.isDone;
            return true;
        }
    }
}

/*
 * Turns raw finger callbacks from a static FingerGestures source into prioritized events, reports
 * key presses, typed characters and screen-size changes, and exists once per app through the
 * lazily created Instance. Raw touch callbacks fire at once, while gesture callbacks are wrapped
 * as Gesture entries in _Gestures and drained by EvaluateEventBuffer at the start of the next
 * Update. That pass drops weaker single-finger gestures that conflict with stronger ones, then
 * invokes the rest in arrival order. OnGUI and SetMouseUsedByUnityGUI set a timed flag while an
 * IMGUI control holds the mouse, and EvaluateEventBuffer then discards buffered gestures without
 * invoking them.
 */
using Alsanex.UnityLib;
using Alsanex.UnityLib.Input;
using UnityEngine;
using FingerGestures = Alsanex.UnityLib.Input.FingerGestures;

namespace Alsanex.UnityLib.Input {
	using System;
	using System.Collections.Generic;

	/// <summary>
	/// Input Controller
	/// </summary>
	public class InputController : MonoBehaviour {
		/// <summary>
		/// Keys whose presses raise BeginKey and EndKey; _ActiveKeys holds, at the same index,
		/// whether that key is currently considered down.
		/// </summary>
		private KeyCode[] _ObservedKeys = new KeyCode[]{
			KeyCode.LeftShift,
			KeyCode.LeftAlt,
			KeyCode.LeftControl,
			KeyCode.RightShift,
			KeyCode.RightAlt,
			KeyCode.RightControl,
			KeyCode.RightArrow,
			KeyCode.LeftArrow,
			KeyCode.UpArrow,
			KeyCode.DownArrow,
			KeyCode.PageUp,
			KeyCode.PageDown,
			KeyCode.RightCommand,
			KeyCode.LeftCommand,
			KeyCode.Delete
		};
		/// <summary>
		/// Sized to match the fifteen default keys in _ObservedKeys, so index i of both arrays
		/// refers to the same key.
		/// </summary>
		private bool[] _ActiveKeys = new bool[15];
		
		#region Events
		public OrderedEventHandler<MonoTouchEventArgs> BeginTouch = new OrderedEventHandler<MonoTouchEventArgs>();
		public OrderedEventHandler<MonoTouchEventArgs> MoveTouch = new OrderedEventHandler<MonoTouchEventArgs>();
		public OrderedEventHandler<MonoTouchEventArgs> EndTouch = new OrderedEventHandler<MonoTouchEventArgs>();
		public OrderedEventHandler<MonoTouchEventArgs> BeginStationaryTouch = new OrderedEventHandler<MonoTouchEventArgs>();
		public OrderedEventHandler<MonoTouchEventArgs> StationaryTouch = new OrderedEventHandler<MonoTouchEventArgs>();
		public OrderedEventHandler<MonoTouchEventArgs> EndStationaryTouch = new OrderedEventHandler<MonoTouchEventArgs>();
		public OrderedEventHandler<MonoTouchEventArgs> BeginDrag = new OrderedEventHandler<MonoTouchEventArgs>();
		public OrderedEventHandler<MonoTouchEventArgs> Drag = new OrderedEventHandler<MonoTouchEventArgs>();
		public OrderedEventHandler<MonoTouchEventArgs> EndDrag = new OrderedEventHandler<MonoTouchEventArgs>();
		public OrderedEventHandler<MonoTouchEventArgs> LongPress = new OrderedEventHandler<MonoTouchEventArgs>();
		public OrderedEventHandler<MonoTouchEventArgs> Swipe = new OrderedEventHandler<MonoTouchEventArgs>();
		public OrderedEventHandler<MonoTouchEventArgs> Tap = new OrderedEventHandler<MonoTouchEventArgs>();
		public OrderedEventHandler<MonoTouchEventArgs> SecondaryTap = new OrderedEventHandler<MonoTouchEventArgs>();

		public OrderedEventHandler<MultiTouchEventArgs> BeginPinch = new OrderedEventHandler<MultiTouchEventArgs>();
		public OrderedEventHandler<MultiTouchEventArgs> Pinch = new OrderedEventHandler<MultiTouchEventArgs>();
		public OrderedEventHandler<MultiTouchEventArgs> EndPinch = new OrderedEventHandler<MultiTouchEventArgs>();
		public OrderedEventHandler<MultiTouchEventArgs> BeginRotate = new OrderedEventHandler<MultiTouchEventArgs>();
		public OrderedEventHandler<MultiTouchEventArgs> Rotate = new OrderedEventHandler<MultiTouchEventArgs>();
		public OrderedEventHandler<MultiTouchEventArgs> EndRotate = new OrderedEventHandler<MultiTouchEventArgs>();

		public OrderedEventHandler<MonoTouchEventArgs> BeginTwoFingerDrag = new OrderedEventHandler<MonoTouchEventArgs>();
		public OrderedEventHandler<MonoTouchEventArgs> TwoFingerDrag = new OrderedEventHandler<MonoTouchEventArgs>();
		public OrderedEventHandler<MonoTouchEventArgs> EndTwoFingerDrag = new OrderedEventHandler<MonoTouchEventArgs>();
		public OrderedEventHandler<MonoTouchEventArgs> LongTwoFingerPress = new OrderedEventHandler<MonoTouchEventArgs>();
		public OrderedEventHandler<MonoTouchEventArgs> TwoFingerSwipe = new OrderedEventHandler<MonoTouchEventArgs>();
		public OrderedEventHandler<MonoTouchEventArgs> TwoFingerTap = new OrderedEventHandler<MonoTouchEventArgs>();

		public OrderedEventHandler<UIResizeEventArgs> Resize = new OrderedEventHandler<UIResizeEventArgs>();
		public OrderedEventHandler<UIKeyEventArgs> GetChar = new OrderedEventHandler<UIKeyEventArgs>();
		public OrderedEventHandler<UIKeyEventArgs> BeginKey = new OrderedEventHandler<UIKeyEventArgs>();
		public OrderedEventHandler<UIKeyEventArgs> EndKey = new OrderedEventHandler<UIKeyEventArgs>();

		/// <summary>
		/// A plain delegate, not an OrderedEventHandler, raised only when SetMouseUsedByUnityGUI
		/// actually aborted gestures.
		/// </summary>
		public EventHandler<EventArgs> GesturesAborted;
		#endregion

		#region Input Management
		/// <summary>
		/// Static, so the last mode chosen by SetInputMode is shared by all code reading
		/// InputController.InputMode.
		/// </summary>
		public static InputMode InputMode;
		private static InputController _Instance;
		public static InputController Instance {
			get {
				// On first access this creates a new GameObject carrying the component, which runs
				// Awake and its subscriptions before the reference is returned.
				return _Instance ??
					(_Instance = new GameObject("Input Controller")
							.AddComponent<InputController>())
					;
			}
		}

		public bool TextfieldHasFocus { get; set; }

		/// <summary>
		/// These read Unity's key state directly each call rather than _ActiveKeys, so they work
		/// even for keys removed from observation.
		/// </summary>
		public bool IsAltActive { get { return UnityEngine.Input.GetKey(KeyCode.LeftAlt) || UnityEngine.Input.GetKey(KeyCode.RightAlt); } }
		public bool IsControlActive { get { return UnityEngine.Input.GetKey(KeyCode.LeftControl) || UnityEngine.Input.GetKey(KeyCode.RightControl); } }
		public bool IsShiftActive { get { return UnityEngine.Input.GetKey(KeyCode.LeftShift) || UnityEngine.Input.GetKey(KeyCode.RightShift); } }
		#endregion

		#region Methods
		/// <summary>
		/// Appends keys not already observed; for example AddKey(KeyCode.Delete, KeyCode.Home) adds
		/// only Home, because Delete is in the default list. List.Remove drops only the first
		/// occurrence, so a key passed twice survives once.
		/// </summary>
		public void AddKey(params KeyCode[] aKeys) {
			List<KeyCode> newKeys = new List<KeyCode>(aKeys);
			for (int i = 0, max = _ObservedKeys.Length; i < max; i++)
				if (newKeys.Contains(_ObservedKeys[i]))
					newKeys.Remove(_ObservedKeys[i]);
			Array.Resize(ref _ObservedKeys, _ObservedKeys.Length + newKeys.Count);
			Array.Resize(ref _ActiveKeys, _ObservedKeys.Length + newKeys.Count);
			for (int i = 0, max = newKeys.Count; i < max; i++) {
				_ObservedKeys[_ObservedKeys.Length - max + i] = newKeys[i];
				_ActiveKeys[_ObservedKeys.Length - max + i] = false;
			}
		}

		/// <summary>
		/// Replaces the current gesture prefab: the first child is taken to be the previous prefab
		/// and destroyed, then a new one is loaded from Resources by name. Touch loads the
		/// touchscreen prefab, and every other mode falls back to the mouse prefab.
		/// </summary>
		public void SetInputMode(InputMode aMode) {
			if (transform.childCount > 0) {
				Destroy(transform.GetChild(0).gameObject);
			}

			InputMode = aMode;
			GameObject go = null;
			switch (InputMode) {
				case InputMode.Touch:
					go = Instantiate(Resources.Load("TouchScreen Gestures")) as GameObject;
					break;
				default:
					go = Instantiate(Resources.Load("Mouse Gestures")) as GameObject;
					break;
			}
			// Parenting under the controller keeps the prefab alive across scene loads via
			// DontDestroyOnLoad and lets the next SetInputMode find it as child 0.
			go.transform.parent = gameObject.transform;
			go.name = InputMode.ToString();
		}

		/// <summary>
		/// The timestamp is read by OnGUI, which clears the flag 0.25 s after the last call.
		/// </summary>
		public void SetMouseUsedByUnityGUI() {
			_IsMouseUsedByUnityGUI = true;
			_IsMouseUsedByUnityGUITime = UnityEngine.Time.time;
			if (Input.FingerGestures.Instance.AbortGestures() && GesturesAborted != null)
				GesturesAborted(this, EventArgs.Empty);
		}

		protected void Awake() {
			// Kept across scene loads, since the static Instance and the FingerGestures
			// subscriptions below must outlive any one scene.
			DontDestroyOnLoad(gameObject);
			//Finger Management
			Input.FingerGestures.OnFingerDown += delegate (int i, Vector2 pos) {
				BeginTouch.Invoke(this, new MonoTouchEventArgs(i, pos));
			};
			Input.FingerGestures.OnFingerUp += delegate (int i, Vector2 pos, float t) {
				EndTouch.Invoke(this, new MonoTouchEventArgs(i, pos, t));
			};
			Input.FingerGestures.OnFingerStationaryBegin += delegate (int i, Vector2 pos) {
				BeginStationaryTouch.Invoke(this, new MonoTouchEventArgs(i, pos));
			};
			Input.FingerGestures.OnFingerStationary += delegate (int i, Vector2 pos, float t) {
				StationaryTouch.Invoke(this, new MonoTouchEventArgs(i, pos, t));
			};
			Input.FingerGestures.OnFingerStationaryEnd += delegate (int i, Vector2 pos, float t) {
				EndStationaryTouch.Invoke(this, new MonoTouchEventArgs(i, pos, t));
			};

			//Gesture Management
			Input.FingerGestures.OnDragBegin += delegate (Vector2 pos, Vector2 start) {
			   	// Gesture events are only queued here with a type for conflict filtering; the
			   	// closure captures the arguments and runs in EvaluateEventBuffer. Id -1 marks
			   	// events not tied to one finger.
			   	_Gestures.Add(new Gesture(GestureType.SingleDrag, () => BeginDrag.Invoke(this, new MonoTouchEventArgs(-1, pos, null, null, start))));
			   };
			Input.FingerGestures.OnDragMove += delegate (Vector2 pos, Vector2 d) {
			   	_Gestures.Add(new Gesture(GestureType.SingleDrag, () => Drag.Invoke(this, new MonoTouchEventArgs(-1, pos, d))));
			   };
			Input.FingerGestures.OnDragEnd += delegate (Vector2 pos) {
			   	_Gestures.Add(new Gesture(GestureType.SingleDrag, () => EndDrag.Invoke(this, new MonoTouchEventArgs(-1, pos))));
			   };

			Input.FingerGestures.OnLongPress += delegate (Vector2 pos)
			{
				_Gestures.Add(new Gesture(GestureType.SingleLongPress, () => LongPress.Invoke(this, new MonoTouchEventArgs(-1, pos))));
			};

			Input.FingerGestures.OnSwipe += delegate (Vector2 pos, Input.FingerGestures.SwipeDirection dir, float s)
			{
				_Gestures.Add(new Gesture(GestureType.SingleSwipe, () => Swipe.Invoke(this, new MonoTouchEventArgs(-1, pos, dir, s))));
			};

			Input.FingerGestures.OnFingerTap += delegate (int i, Vector2 pos, int count)
			{
				// Per-finger taps go through HandleTap and may surface as SecondaryTap, while
				// OnTap below raises Tap; both are typed SingleTap for filtering.
				_Gestures.Add(new Gesture(GestureType.SingleTap, () => HandleTap(i, pos, count)));
			};
			Input.FingerGestures.OnTap += delegate (Vector2 pos, int count)
			{
				_Gestures.Add(new Gesture(GestureType.SingleTap, () => Tap.Invoke(this, new MonoTouchEventArgs(-1, pos, null, count))));
			};

			Input.FingerGestures.OnPinchBegin += delegate (Vector2 pos1, Vector2 pos2)
			{
				_Gestures.Add(new Gesture(GestureType.Pinch, () => BeginPinch.Invoke(this, new MultiTouchEventArgs(pos1, pos2))));
			};
			Input.FingerGestures.OnPinchMove += delegate (Vector2 pos1, Vector2 pos2, float d)
			{
				_Gestures.Add(new Gesture(GestureType.Pinch, () => Pinch.Invoke(this, new MultiTouchEventArgs(pos1, pos2, d))));
			};
			Input.FingerGestures.OnPinchEnd += delegate (Vector2 pos1, Vector2 pos2)
			{
				_Gestures.Add(new Gesture(GestureType.Pinch, () => EndPinch.Invoke(this, new MultiTouchEventArgs(pos1, pos2))));
			};

			Input.FingerGestures.OnRotationBegin += delegate (Vector2 pos1, Vector2 pos2)
			{
				_Gestures.Add(new Gesture(GestureType.Rotate, () => BeginRotate.Invoke(this, new MultiTouchEventArgs(pos1, pos2))));
			};
			Input.FingerGestures.OnRotationMove += delegate (Vector2 pos1, Vector2 pos2, float d)
			{
				_Gestures.Add(new Gesture(GestureType.Rotate, () => Rotate.Invoke(this, new MultiTouchEventArgs(pos1, pos2, d))));
			};
			Input.FingerGestures.OnRotationEnd += delegate (Vector2 pos1, Vector2 pos2, float d)
			{
				_Gestures.Add(new Gesture(GestureType.Rotate, () => EndRotate.Invoke(this, new MultiTouchEventArgs(pos1, pos2, d))));
			};

			Input.FingerGestures.OnTwoFingerDragBegin += delegate (Vector2 pos, Vector2 start) {
			   	_Gestures.Add(new Gesture(GestureType.TwoFingerDrag, () => BeginTwoFingerDrag.Invoke(this, new MonoTouchEventArgs(-1, pos, null, 0, start))));
			   };
			Input.FingerGestures.OnTwoFingerDragMove += delegate (Vector2 pos, Vector2 d) {
			   	_Gestures.Add(new Gesture(GestureType.TwoFingerDrag, () => TwoFingerDrag.Invoke(this, new MonoTouchEventArgs(-1, pos, d))));
			   };
			Input.FingerGestures.OnTwoFingerDragEnd += delegate (Vector2 pos) {
			   	_Gestures.Add(new Gesture(GestureType.TwoFingerDrag, () => EndTwoFingerDrag.Invoke(this, new MonoTouchEventArgs(-1, pos))));
			   };
			Input.FingerGestures.OnTwoFingerLongPress += delegate (Vector2 pos) {
			   	_Gestures.Add(new Gesture(GestureType.TwoFingerLongPress, () => LongTwoFingerPress.Invoke(this, new MonoTouchEventArgs(-1, pos))));
			   };
			Input.FingerGestures.OnTwoFingerSwipe += delegate (Vector2 pos, FingerGestures.SwipeDirection dir, float s) {
			   	_Gestures.Add(new Gesture(GestureType.TwoFingerSwipe, () => TwoFingerSwipe.Invoke(this, new MonoTouchEventArgs(-1, pos, dir, s))));
			   };
			Input.FingerGestures.OnTwoFingerTap += delegate (Vector2 pos, int count) {
			   	_Gestures.Add(new Gesture(GestureType.TwoFingerTap, () => TwoFingerTap.Invoke(this, new MonoTouchEventArgs(-1, pos, null, count))));
			   };
		}

		/// <summary>
		/// Picks touch gestures on mobile platforms and mouse gestures everywhere else.
		/// </summary>
		private void Start() {
            if (Application.isMobilePlatform)
                SetInputMode(InputMode.Touch);
            else
                SetInputMode(InputMode.Mouse);

        }
		protected void Update() {
			// Buffered gestures from the previous frames are flushed first, before this frame's
			// character and key events.
			EvaluateEventBuffer();
			// Each typed character's code is cast directly to a KeyCode value rather than looked
			// up.
			foreach (var item in UnityEngine.Input.inputString)
				GetChar.Invoke(this, new UIKeyEventArgs((KeyCode)item));
			for (int i = 0, max = _ObservedKeys.Length; i < max; i++) {
				if (UnityEngine.Input.GetKeyDown(_ObservedKeys[i])) {
					// A new press while the key is still marked active ends the earlier press
					// first, so every BeginKey is preceded by a matching EndKey.
					if (_ActiveKeys[i])
						EndKey.Invoke(this, new UIKeyEventArgs(_ObservedKeys[i]));
					BeginKey.Invoke(this, new UIKeyEventArgs(_ObservedKeys[i]));
					_ActiveKeys[i] = true;
				}
				else if (_ActiveKeys[i] && UnityEngine.Input.GetKeyUp(_ObservedKeys[i])) {
					EndKey.Invoke(this, new UIKeyEventArgs(_ObservedKeys[i]));
					_ActiveKeys[i] = false;
				}
			}
		}
		protected void LateUpdate() {
			CheckScreenSize();
		}
		/// <summary>
		/// Raises Resize once per change in screen size, not every frame; a window that resizes and
		/// returns to its old size within one frame raises nothing.
		/// </summary>
		protected void CheckScreenSize() {
			Vector2 size = new Vector2(Screen.width, Screen.height);
			if (_LastScreenSize != size) {
				Resize?.Invoke(this, new UIResizeEventArgs(size));
				_LastScreenSize = size;
			}
		}

		protected void OnGUI() {
			// The flag is only cleared during a Layout event and only once more than 0.25 s have
			// passed, so gestures stay suppressed briefly after the GUI releases the mouse.
			if (_IsMouseUsedByUnityGUI &&
				Event.current.type == EventType.Layout &&
				(Time.time - _IsMouseUsedByUnityGUITime) > 0.25f)
				_IsMouseUsedByUnityGUI = false;

			// A non-zero hotControl means an IMGUI control owns the mouse, and calling
			// SetMouseUsedByUnityGUI on every OnGUI pass keeps refreshing the timestamp.
			if (GUIUtility.hotControl != 0)
				SetMouseUsedByUnityGUI();
		}

		/// <summary>
		/// Gestures buffered while the GUI owns the mouse are cleared without being invoked. The
		/// filter order matters: with TwoFingerTap, SingleTap and SingleLongPress buffered, the
		/// first rule removes SingleTap, so the third rule no longer sees a tap and SingleLongPress
		/// survives.
		/// </summary>
		protected void EvaluateEventBuffer() {
			if (_IsMouseUsedByUnityGUI == false) {
				// Remove single Gestures with long events.
				if (_Gestures.Find(g => g.Type == GestureType.TwoFingerTap) != null)
					_Gestures.RemoveAll(g => g.Type == GestureType.SingleTap);
				if (_Gestures.Find(g => g.Type == GestureType.TwoFingerLongPress) != null)
					_Gestures.RemoveAll(g => g.Type == GestureType.SingleLongPress);
				if (_Gestures.Find(g => g.Type == GestureType.SingleTap) != null)
					_Gestures.RemoveAll(g => g.Type == GestureType.SingleLongPress);

				// Invoke recognized Gestures.
				_Gestures.ForEach(g => g.Invoke());
			}
			_Gestures.Clear();
		}

		/// <summary>
		/// SecondaryTap fires only while at least one touch is still down, so an ordinary tap with
		/// nothing else held raises nothing here.
		/// </summary>
		protected void HandleTap(int index, Vector2 pos, int count) {
			if (Input.FingerGestures.Touches.Count > 0)
				SecondaryTap.Invoke(this, new MonoTouchEventArgs(index, pos, null, count));
		}
		#endregion Methods

		#region Internal
		private bool _IsMouseUsedByUnityGUI;
		private float _IsMouseUsedByUnityGUITime;

		private Vector2 _LastScreenSize = new Vector2(Screen.width, Screen.height);

		/// <summary>
		/// Filled by the Awake handlers between updates and emptied on every EvaluateEventBuffer
		/// call.
		/// </summary>
		private List<Gesture> _Gestures = new List<Gesture>();

		/// <summary>
		/// Pairs a deferred event invocation with the type EvaluateEventBuffer uses to decide
		/// whether it survives.
		/// </summary>
		protected class Gesture {
			public readonly GestureType Type;
			public readonly Action Invoke;
			public Gesture(GestureType aType, Action aAction) {
				Type = aType;
				Invoke = aAction;
			}
		}
		protected enum GestureType : int {
			NonBlocking = 0,
			SingleDrag,
			SingleLongPress,
			SingleSwipe,
			SingleTap,
			TwoFingerDrag,
			TwoFingerLongPress,
			TwoFingerSwipe,
			TwoFingerTap,
			Pinch,
			Rotate
		};
		#endregion Internal
	}
}

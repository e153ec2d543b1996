/*
 * Horizontal step slider drawn as a row of dots, a thumb and a filled line, all placed through
 * anchor x values in 0..1. NumItems marks the layout invalid; Update then restarts CreateChildren,
 * which adds dots and animates their spacing. ValidateThumbnailPosition re-places the thumb and
 * line from the first two dots whenever the position or layout changes. Pointer handlers drag the
 * thumb. They report the rounded index through ItemSelected on release, or after it rests on one
 * index for 0.1 s. Fade handles both the Hidden/Active state and the automatic hide when the rect
 * is narrower than MIN_WIDTH.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System;
using System.Collections;
using System.Collections.Generic;
using Alsanex.UnityLib.Animation;
using Alsanex.UnityLib.Input;

namespace Lorneren.Bikes.View.Components
{
	[RequireComponent(typeof(CanvasGroup))]
	public class FeatureSlider: Selectable, IInitializePotentialDragHandler, IDragHandler
	{	
		public Text TextElement;
		
		/// <summary>
		/// Seconds the dragged thumb must stay on one rounded index before ItemSelected fires for
		/// it.
		/// </summary>
		private const float UPDATE_ITEM_AFTER_SECONDS = 0.1f;
		/// <summary>
		/// Width in rect units below which LateUpdate clears CanShow, which fades the slider out
		/// instantly.
		/// </summary>
		private const float MIN_WIDTH = 200f;
		
		private ComponentState _State = ComponentState.Hidden;
		private float _SliderPosition = 0f;
		/// <summary>
		/// Destination of the running position animation, or the pointer-driven position while
		/// dragging.
		/// </summary>
		private float _TargetPosition = 0f;
		/// <summary>
		/// Animated total width of the dot row in anchor units; used to fade out dots past the
		/// row's current extent.
		/// </summary>
		private float _SliderWidth = 0f;
		private int _NumItems = 0;
		private float _AnimateSliderPositionDuration = 0f;
		private CanvasGroup _CanvasGroup;
		private RectTransform _RectTransform;
		private bool _CanShow;
		private List<Image> _Dots = new List<Image>();
		
		[SerializeField] Image	_Thumb = null;		
		[SerializeField] Image	_Line = null;		
		[SerializeField] Image	_Dot	= null;
		
		private		bool		_Invalidated = false;
		
		public enum ComponentState
		{
			Hidden,
			Active
		}
		
		public Image Thumb { get { return _Thumb; } set { _Thumb = value; } }
		
		public Image Line { get { return _Line; } set { _Line = value; } }
		
		public Image Dot { get { return _Dot; } set { _Dot = value; } }
		
		public float SliderPosition 
		{ 
			get
			{ 
				return _SliderPosition; 
			} 
			
			// Every assignment re-places the thumb and line and recomputes the dot alphas.
			private set
			{ 
				_SliderPosition = value;
				ValidateThumbnailPosition();
			} 
		}

		public ComponentState State
		{
			get 
			{
				return _State;
			}
			
			set
			{
				// Setting the same state again is a no-op, so a running fade is not restarted.
				if (_State != value) 
				{
					_State = value;
					
					if (_State == ComponentState.Active)
					{
						// The object must be active before a coroutine can run on it, so
						// activation comes before the fade starts.
						gameObject.SetActive(true);
					}

					StopCoroutine("Fade");
					// Duration -1 makes Fade use its 0.3 s default. The callback re-checks the
					// state, because a later switch back to Active may have happened during the
					// fade.
					StartCoroutine("Fade", 
					               new FadeParams() { Duration = -1, Callback = 
					                                   () => 
					                                   {
					                                   		if (_State == ComponentState.Hidden)
					                                   		{
																gameObject.SetActive(false);	
					                                   		}
					                                   }
					               });
				}
			}
		}

		public Action<int> ItemSelected;

		public bool CanShow
		{
			get
			{
				return _CanShow;
			}
			
			private set
			{
				if (_CanShow != value) 
				{
					_CanShow = value;
					StopCoroutine("Fade");
					// Duration 0 skips Fade's loop, so alpha jumps straight to 0 or 1.
					StartCoroutine("Fade", new FadeParams() { Duration = 0 });
				}
			}
		}	
		
		public int NumItems
		{
			get
			{
				return _NumItems;
			}
			
			set
			{
				if (_NumItems != value)
				{
					_NumItems = value;
					// Rebuilding is deferred to the next Update rather than done here.
					_Invalidated = true;
				}
			}
		}
		
		struct FadeParams
		{
			public float Duration; 
			public Action Callback;
		}
		
		/// <summary>
		/// Ignored while the thumb is being dragged, so outside updates do not fight the pointer. A
		/// duration of 0 or less forces a restart even for an unchanged target.
		/// </summary>
		public void SetSliderPosition(float aTargetPosition, float aDuration = 0.5f)
		{
			if (_IsDraggingThumb)
			{
				return;
			}
			
			if (!_TargetPosition.Equals(aTargetPosition) || aDuration <= 0f)
			{
				StopCoroutine("AnimateSliderPosition");
				
				_TargetPosition = aTargetPosition;
				_AnimateSliderPositionDuration = aDuration;
				
				// Coroutines cannot start on an inactive object. In that case only the target is
				// stored, and the visible position stays where it was.
				if (gameObject.activeInHierarchy && gameObject.activeSelf)
				{
					StartCoroutine("AnimateSliderPosition");
				}
				
			}			
		}
		
		/// <summary>
		/// Runs the same setup as Start for callers that need it before Unity calls Start.
		/// </summary>
		public void Initialize()
		{
			Start();
		}
		
		protected override void Start()
		{
			base.Start();
			
			_CanvasGroup = GetComponent<CanvasGroup>();
			_RectTransform = GetComponent<RectTransform>();
			_CanShow = true;
			
			StartCoroutine("CreateChildren");
		}
		
		/// <summary>
		/// Extends the dot list up to NumItems by cloning the template dot, which is then hidden.
		/// It animates start and spacing from the old layout to the new one over 0.5 s, and only
		/// afterwards destroys any surplus dots.
		/// </summary>
		private IEnumerator CreateChildren()
		{
			// Captured before adding clones, so the old layout below is measured from the dots
			// that existed before this call.
			int numChildren = _Dots.Count;
			
			if (_Dot != null)
			{
				_Dot.enabled = false;
				
				for (int i = _Dots.Count; i < _NumItems; ++i)
				{
					GameObject newDotObject = Instantiate(_Dot.gameObject);
					Image newDotImage = newDotObject.GetComponent<Image>();
					
					if (newDotImage == null)
					{
						Debug.Log("The dot needs to have an image.");
						DestroyImmediate(newDotObject);
						continue;
					}
					newDotObject.hideFlags = HideFlags.DontSave;
					
					_Dots.Add(newDotImage);
					
					newDotImage.enabled = true; 
					
					newDotImage.rectTransform.SetParent(transform, false);
					newDotImage.rectTransform.SetAsFirstSibling();
				}
			}
			
			// Spacing shrinks as the count grows so the row stays within the anchor range. Up to 7
			// items use 1/9; for example, 18 items use 0.05.
			float newDistance = 1f/9;
			if (_NumItems >= 8 && _NumItems <= 10)
			{
				newDistance = .095f;
			}
			if (_NumItems > 10 && _NumItems <= 12)
			{
				newDistance = .08f;
			}
			if (_NumItems > 12 && _NumItems <= 14)
			{
				newDistance = .07f;
			}
			if (_NumItems > 14 && _NumItems <= 16)
			{
				newDistance = .06f;
			}
			if (_NumItems > 16)
			{
				newDistance = .05f;
			}
			
			const float duration = 0.5f;
			float time = 0;
			
			// Centres the row on 0.5. For example, 5 items at 1/9 spacing start at 0.5 - 0.5 *
			// (1/9) * 4 ≈ 0.278 and end at ≈ 0.722.
			float newStart = 0.5f - .5f * newDistance * (_NumItems - 1);
			float newWidth = _NumItems * newDistance;
			// With no existing dots the old layout equals the new one, so new dots appear in place
			// without sliding.
			float oldStart = numChildren > 0? _Dots[0].rectTransform.anchorMin.x : newStart;
			float oldDistance = numChildren > 1? _Dots[1].rectTransform.anchorMin.x - _Dots[0].rectTransform.anchorMin.x : newDistance;
			float oldWidth = numChildren > 0 ? numChildren * oldDistance : newWidth;
			
			while (time < duration) 
			{
				float ratio = Mathf.SmoothStep(0f, 1f, Mathf.Clamp01(time/duration));
				float start = Mathf.Lerp(oldStart, newStart, ratio);
				float distance = Mathf.Lerp(oldDistance, newDistance, ratio);			
				
				for (int i = 0; i < _Dots.Count; ++i)
				{
					// Min and max anchors are set equal, which pins each dot to a single point in
					// the parent rect.
					_Dots[i].rectTransform.anchorMax = _Dots[i].rectTransform.anchorMin = new Vector3(start + i * distance, 0.5f);
				}
				_SliderWidth = Mathf.Lerp(oldWidth, newWidth, ratio);
				
				ValidateThumbnailPosition();
				
				yield return 0;
				time += Time.deltaTime;			
			}
			
			//If some childs has been removed, destroy all the children that aren't needed
			if (_Dots.Count > _NumItems)
			{
				for (int i = _NumItems; i < _Dots.Count; ++i)
				{
					Destroy(_Dots[i].gameObject);
				}
				
				_Dots.RemoveRange(_NumItems, _Dots.Count - _NumItems);
			}
		}
		
		/// <summary>
		/// Uses the first dot as index 0 and the gap to the second dot as one index step, so with
		/// fewer than two dots the thumb stays at the start.
		/// </summary>
		private void ValidateThumbnailPosition()
		{
			float start = 0;
			float distance = 0;
			
			if (_Dots.Count > 0)
			{
				start = _Dots[0].rectTransform.anchorMin.x;
				
				if (_Dots.Count > 1)
				{
					distance = _Dots[1].rectTransform.anchorMin.x - _Dots[0].rectTransform.anchorMin.x;
				}				
			}
			
			if (_Thumb != null)
			{
				_Thumb.rectTransform.anchorMax = _Thumb.rectTransform.anchorMin = new Vector3(start + _SliderPosition * distance, 0.5f);				
			}
			
			if (_Line != null)
			{
				_Line.rectTransform.anchorMin = new Vector3(start, 0.5f);		
				_Line.rectTransform.anchorMax = new Vector3(start + _SliderPosition*distance, 0.5f);
				
				Rect rect = _Line.rectTransform.rect;
				// The line is hidden when the thumb sits on the first dot and the line has no
				// width.
				_Line.enabled = rect.xMax - rect.xMin > 0;
			}
			
			//Fix alpha settings of the dots
			for (int i = 0; i < _Dots.Count; ++i)
			{
				// Dots at or before the position are transparent. Later dots fade in over a
				// quarter step; for example, position 1.1 gives dot 2 factor clamp01(0.9 / 0.25) =
				// 1. That is multiplied by how far the dot lies inside the animated row width, and
				// the result is capped at 0.95 alpha.
				float alpha =(i <= _SliderPosition + Mathf.Epsilon ? 0f : Mathf.Clamp01((i - _SliderPosition)/0.25f) * Mathf.Clamp01((_SliderWidth - i*distance)/distance));
				_Dots[i].color = new Color(_Dots[i].color.r, 
				                           _Dots[i].color.g, 
				                           _Dots[i].color.b, 
				                           0.95f * alpha);
			}
		}
		
		private IEnumerator Fade(FadeParams param)
		{
			// Hidden either by state or by being too narrow; the target alpha comes from both.
			bool isHidden = State == ComponentState.Hidden || !CanShow;
			
			float startAlpha = _CanvasGroup.alpha;
			float endAlpha = isHidden? 0 : 1;
			
			float duration = param.Duration >= 0? param.Duration : 0.3f;
			
			float time = 0;
			
			if (isHidden)
			{
				// Raycasts stop at the start of a fade-out but resume only after a fade-in
				// finishes, so a partly visible slider never takes input.
				_CanvasGroup.blocksRaycasts = false;
			}
		
			while (time < duration)
			{
				_CanvasGroup.alpha = Mathf.SmoothStep(startAlpha, endAlpha, Mathf.Clamp01(time/duration));
				
				yield return 0;
				time += Time.deltaTime;
			}
			
			_CanvasGroup.alpha = endAlpha;
			
			if (!isHidden)
			{
				_CanvasGroup.blocksRaycasts = true;
			}
			
			if (param.Callback != null)
			{
				param.Callback();
			}
		}
		
		private IEnumerator AnimateSliderPosition()
		{
			float startPosition = _SliderPosition;
			float endPosition = _TargetPosition;
			float time = 0;
			
			while (time < _AnimateSliderPositionDuration)
			{
				// Easing.quadOut reshapes the time ratio before SmoothStep blends between the
				// start and end positions.
				SliderPosition = Mathf.SmoothStep(startPosition, endPosition, Easing.quadOut(time/_AnimateSliderPositionDuration));
				yield return 0;
				time += Time.deltaTime;
			}
			
			// Snaps exactly to the target, since the loop ends on elapsed time and may stop short
			// of it.
			SliderPosition = endPosition;
		}
					
		public void OnInitializePotentialDrag(PointerEventData aEventData)
		{
			// Without a drag threshold, OnDrag fires from the first pointer movement.
			aEventData.useDragThreshold = false;			
		}
			
		public void OnDrag(PointerEventData aEventData)
		{
			if (MayDrag(aEventData))
			{
				UpdateDrag(aEventData);
			}
			
			// Set even when dragging is not allowed; OnPointerUp uses it to tell a tap from a
			// drag.
			_DidDrag = true;
		}
		
		public override void OnPointerDown(PointerEventData aEventData)
		{
			if (!MayDrag(aEventData))
			{
				return;
			}
			
			InputController.Instance.SetMouseUsedByUnityGUI();
			
			GameObject clickedObject = aEventData.pointerCurrentRaycast.gameObject;
						
			// Pressing the thumb or any child of it starts a thumb drag. A press elsewhere on the
			// slider only selects on release.
			_IsDraggingThumb = clickedObject != null? (clickedObject == _Thumb.gameObject || clickedObject.transform.IsChildOf(_Thumb.transform)) : false;
			// Keeps the pointer's offset from the thumb centre, so the thumb does not jump under
			// the pointer when the drag starts.
			_DragOffset = _IsDraggingThumb ? (Vector2) _Thumb.rectTransform.position - aEventData.position : Vector2.zero;
			_DidDrag = false;
			// Seeds the dwell timer in Update with the index the thumb starts on.
			_CurrentDragIndex = Mathf.RoundToInt(_SliderPosition);
			_ElapsedTimeOnCurrentDragIndex = 0f;
			State = ComponentState.Active;
			
			base.OnPointerDown(aEventData);
		}
		
		public override void OnPointerUp(PointerEventData aEventData)
		{		
			base.OnPointerUp(aEventData);
			
			if (aEventData.button != PointerEventData.InputButton.Left)
			{
				return;
			}
			
			if (!MayDrag(aEventData))
			{
				_IsDraggingThumb = false;
				return;
			}
			
			// A tap without movement ignores the press offset, so the tapped spot itself picks the
			// index.
			if (!_DidDrag)
			{
				_DragOffset = Vector2.zero;
			}
			
			int newIndex = Mathf.RoundToInt(this.GetSliderPosition(aEventData));			
			newIndex = Mathf.Clamp(newIndex, 0, _NumItems - 1);
			// Cleared before SetSliderPosition, which would otherwise return early while a drag is
			// marked active.
			_IsDraggingThumb = false;
			SetSliderPosition(newIndex, 0.7f);
			
			if (ItemSelected != null)
			{
				ItemSelected(newIndex);
			}
		}		
		
		bool _IsDraggingThumb;
		bool _DidDrag;
		Vector2 _DragOffset;
		float _ElapsedTimeOnCurrentDragIndex;
		int _CurrentDragIndex;
		
		void Update()
		{
			if (_Invalidated)
			{
				//Check if number has been changed elsewhere, reinit
				StopCoroutine("CreateChildren");
				StartCoroutine("CreateChildren");
				_Invalidated = false;
			}
			
			if (_IsDraggingThumb)
			{
				// The dwell timer counts up on one rounded index and fires ItemSelected once when
				// it reaches 0.1 s. It does not fire again until the index changes and the timer
				// restarts.
				int index = Mathf.Clamp(Mathf.RoundToInt(_SliderPosition), 0,  _NumItems - 1);
				
				if (index == _CurrentDragIndex)
				{
					if (_ElapsedTimeOnCurrentDragIndex < UPDATE_ITEM_AFTER_SECONDS)
					{
						_ElapsedTimeOnCurrentDragIndex += Time.deltaTime;
						
						if (_ElapsedTimeOnCurrentDragIndex >= UPDATE_ITEM_AFTER_SECONDS && ItemSelected != null)
						{
							ItemSelected(index);
						}
					}	
				}
				else
				{
					_CurrentDragIndex = index;
					_ElapsedTimeOnCurrentDragIndex = 0f;
				}
			}
		}	
		
		void LateUpdate()
		{
			CanShow = _RectTransform.rect.width >= MIN_WIDTH;
		}	
		
		private bool MayDrag(PointerEventData eventData)
		{
			// Requires more than one item, because GetSliderPosition divides by the gap between
			// the first two dots.
			return IsActive () && IsInteractable() && State != ComponentState.Hidden && eventData.button == PointerEventData.InputButton.Left && CanShow && _NumItems > 1;
		}
		
		private void UpdateDrag(PointerEventData aEventData)
		{			
			InputController.Instance.SetMouseUsedByUnityGUI();
			
			if (_IsDraggingThumb)
			{			
				// Writing the target too stops a later SetSliderPosition to the same value from
				// counting as a change.
				SliderPosition = _TargetPosition = Mathf.Clamp(GetSliderPosition(aEventData), 0, _NumItems - 1);
			}
		}
		
		/// <summary>
		/// Turns the pointer (plus drag offset) into a fractional index in local space. For
		/// example, dots at x = -100 and -50 with the pointer at 0 give (0 + 100) / 50 = 2. Returns
		/// 0 when there are fewer than two dots or the conversion fails.
		/// </summary>
		private float GetSliderPosition(PointerEventData aEventData)
		{
			Vector2 position;
			
			if (_Dots.Count > 1 && RectTransformUtility.ScreenPointToLocalPointInRectangle(_RectTransform, aEventData.position + _DragOffset, aEventData.pressEventCamera, out position))
			{
				return (position.x - _Dots[0].rectTransform.localPosition.x) / (_Dots[1].rectTransform.localPosition.x - _Dots[0].rectTransform.localPosition.x);
			}
			
			return 0f;
		}
	}
}

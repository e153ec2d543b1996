/*
 * Draws a carousel panel's masked image by blitting a shared white SOURCE texture through a
 * per-item ModelMask material into the item's own 1024-square RenderTexture, and re-renders
 * whenever Width changes. Items are chained through Previous and Next. Being first or last changes
 * the mask flags, the title and button placement, the shadow and the touch test. Initiate runs
 * lazily from OnEnable or the first Update, so MaxWidth, MinWidth, Height and the links must be
 * set before the item is enabled. Setting Direction flags the UI child for a pivot and anchor
 * update in the next Update, and Show and Hide slide the item with one-second expoOut coroutines.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using Alsanex.UnityLib.Animation;
using UnityEngine.UI;
using System;

namespace Lorneren.Bikes.View.Components.ModelsPanel
{
	public class CarouselItem : UIBehaviour 
	{

        /* Exposed Properties
		---------------------------------*/
        public struct ItemAnimationParams
        {
            public float Duration;
            public EasingHandler Easing;
        }

        /// <summary>
        /// Invoked synchronously from the Direction setter each time the value actually changes.
        /// </summary>
        public HandleAnimationComplete OnDirectionUpdate;

        public const int TEXTURE_SIZE = 1024;
        public const float DRAG_EXP_WEIGHT = 0.5f;

        /// <summary>
        /// Shared by all items; Initiate uses it to place the side titles.
        /// </summary>
        public static float BROWSE_WIDTH;
        public static float FOCUSED_WIDTH;

        public float MaxWidth;
        public float MinWidth;

        public int Index;

        bool _PositionInvalidated;
        public float FocusOffset;

        void Update()
        {
            if (!_Initiated)
            {
                Initiate();
            }

            if (_PositionInvalidated)
            {
                _PositionInvalidated = false;

                if (_UITransform != null)
                {
                    _UITransform.pivot = GetPivot(_CurrentDirection);
                    _UITransform.anchorMin = _UITransform.anchorMax = GetAnchor(_CurrentDirection);
                }
            }
        }

        /// <summary>
        /// Starts at float.MaxValue, so the first real assignment counts as a change. Until then
        /// GetPivot and GetAnchor clamp it to full strength, giving pivot (0, 0.5) and anchor (1,
        /// 0).
        /// </summary>
        float _CurrentDirection = float.MaxValue;


        /*
         * So when a selected, the direction we have won't be realtime changes, and as such we can listen 
         * out for direction change and apply the position changes at the end of the loop
         */
        public float Direction
        {
            get { return _CurrentDirection; }
            set
            {
                // Equal values are ignored, so neither the flag nor OnDirectionUpdate fires on
                // repeats.
                if (_CurrentDirection != value)
                {
                    _CurrentDirection = value;
                    _PositionInvalidated = true;

                    if (OnDirectionUpdate != null) OnDirectionUpdate();

                }
            }
        }


        private float _DestDirection;

        public const float ANGLE = 0.2127317f;

        public static RenderTexture SOURCE;

        /// <summary>
        /// Read by the Width setter and by OnEnable, so it must be set before Width for the rect to
        /// be sized correctly.
        /// </summary>
        public float Height;

        float _Width;
        public float Width
        {
			get { return _Width; }
			set
            {
                if (value != _Width)
                {

                    _Width = value;

                    float width = _Width;
                    bool isActive = gameObject.activeSelf && gameObject.activeInHierarchy;

                    // Height is taken as it is now; changing Height alone neither resizes nor
                    // re-renders.
                    RectTransform.sizeDelta = new Vector2(width, Height);

                    // We take this terribly broad as to when we should update the shader...
                    if (_Material != null && isActive)
                    {
                        _Material.SetFloat("_RectWidth", width);
                        _Material.SetFloat("_RectHeight", Height);

                        // The active render texture is swapped only for the clear and then
                        // restored. Blit then writes the white SOURCE through the mask material
                        // into this item's texture.
                        RenderTexture current = RenderTexture.active;

                        RenderTexture.active = _RenderTexture;

                        GL.Clear(true, true, Color.clear);

                        RenderTexture.active = current;

                        Graphics.Blit(SOURCE, _RenderTexture, _Material);
                    }

                }         
            }
        }

		public float SelectTime { get; internal set; }

        bool _Selected;
        public bool Focused
        {
            get { return _Selected; }
            set
            {
                _Selected = value;

            }
        }

        public bool IsFirst
        {
            get { return Previous == null; }
        }

        public bool IsLast
        {
            get { return Next == null; }
        }

        public bool IsSecondFromLast
        {
            // True only for the item whose Next is the last one.
            get { return Next == null ? false : Next.IsLast; }
        }

        public CarouselItem Previous;
        public CarouselItem Next;

        UnityEngine.RectTransform _RectTransform;
        public UnityEngine.RectTransform RectTransform
        {
			get
            {
                if (_RectTransform == null)
                {
                    // Cached on first access; null if the transform isn't a RectTransform.
                    _RectTransform = transform as UnityEngine.RectTransform;
                }

                return _RectTransform;
            }
        }


        /* IMPLEMENTATION
		---------------------------------*/
        CarouselState _State;
        RenderTexture _RenderTexture;
        private float _AnimDuration;
        private EasingHandler _Easing;

        public void GoToState(CarouselState state, float Duration, EasingHandler easing, float focusOffset)
		{
            _State = state;
            _AnimDuration = Duration;
            _Easing = easing;

			// FocusOffset keeps the distance and _DestDirection the side, so -2.5 gives 2.5 and
			// -1. The explicit zero check is needed because Mathf.Sign(0) returns 1.
			FocusOffset = Mathf.Abs(focusOffset);

            _DestDirection = focusOffset == 0 ? 0 : Mathf.Sign(focusOffset);
        }

		public void Show()
		{
			// Coroutines can't be started on an inactive object, so the call is skipped instead.
			if(gameObject.activeSelf)
			{
				StartCoroutine("AnimateIn");
			}
		}

		IEnumerator AnimateIn()
		{
            float theTime = 0;
            float theDuration = 1f;

            var rectTransf = transform as RectTransform; // We want a rect transform - here so we can use the current position as a start pos
            // Slides from the current world position to _Position, the spot AnimateOut last
            // recorded; before any Hide, that is the zero vector.
            var startPosition = RectTransform.position;

            while( theTime < theDuration ) {
				
				var easeDelta = Alsanex.UnityLib.Animation.Easing.expoOut(theTime/theDuration);

                RectTransform.position = Vector3.Lerp(startPosition, _Position, easeDelta);

				// Time is added after the yield, so the first frame uses 0, and the assignment
				// after the loop snaps exactly to the target.
				yield return 0;
				theTime += Time.deltaTime;
			}

            RectTransform.position = _Position;
        }

		public void Hide()
		{
			if(gameObject.activeSelf)
			{
				StartCoroutine("AnimateOut");
			}
		}

		IEnumerator AnimateOut()
		{
            float theTime = 0;
            float theDuration = 1f;

            var rectTransf = transform as RectTransform; // We want a rect transform - here so we can use the current position as a start pos
            // Records where the item was, so a later Show brings it back here.
            _Position = RectTransform.position;

            // We want to work out where to go - and as such decide which party to corner with
            RectTransform parent = RectTransform.parent.transform as RectTransform;
            Vector3 destPosition;

            // Left, or last elem
            if (Direction > 0 || IsLast)
            {
                float right = parent.rect.width * parent.transform.lossyScale.x;

                destPosition = new Vector3(right, _Position.y);
            }
            else
            {
                destPosition = _Position - new Vector3(Width * parent.transform.lossyScale.x, 0);
            }


            while (theTime < theDuration) {
				
				var easeDelta = Alsanex.UnityLib.Animation.Easing.expoOut(theTime/theDuration);

                RectTransform.position = Vector3.Lerp(_Position, destPosition, easeDelta);

				yield return 0;
				theTime += Time.deltaTime;
			}

            RectTransform.position = destPosition;
        }

        bool _Initiated;
        RectTransform _UITransform;


        void Initiate()
        {
            _UITransform = transform.Find("UI") as RectTransform;
            // The UI child is laid out at full MaxWidth, whatever the current Width.
            _UITransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, MaxWidth);

            _UITransform.pivot = GetPivot(_CurrentDirection);
            _UITransform.anchorMin = _UITransform.anchorMax = GetAnchor(_CurrentDirection);

            var current = _UITransform.Find("TitleBottom");

            // The first item's bottom title sits lower and further left; the others shift right by
            // half of MinWidth.
            if (Previous == null) {
                current.localPosition = new Vector3(50, -10);
            }
            else {
                current.localPosition = new Vector3(MinWidth * 0.5f + 50, 0);
            }


            current = _UITransform.Find("TitleLeft");
            // Shifts the side titles along the slant by Tan(ANGLE) times the UI child's local y.
            var offset = Mathf.Tan(ANGLE) * _UITransform.localPosition.y;
            current.localPosition = new Vector3( -BROWSE_WIDTH * 0.25f + offset, -50);


            current = _UITransform.Find("TitleRight");
            current.localPosition = new Vector3(MaxWidth + BROWSE_WIDTH * 0.75f + offset, -50);


            current = _UITransform.Find("Buttons");

            // Buttons are inset 100 units from the right edge, or 70 on the last item.
            if (Next != null)
            {
                current.localPosition = new Vector3(MaxWidth - 100f, 0);

            }
            else
            {
                current.localPosition = new Vector3(MaxWidth - 70, 0);
            }



            RectTransform shadows = transform.Find("Shadow") as RectTransform;

            // The last item has no shadow. Others rotate it and make it 100 wide and 1.2 times the
            // item's height.
            if (Next == null)
            {
                shadows.gameObject.SetActive(false);
            }
            else
            {
                float ang = 12.188629f;
                shadows.Rotate(Vector3.forward, ang);

                shadows.sizeDelta = new Vector2(100, RectTransform.rect.height * 1.2f);
            }

            _Image = GetComponent<UnityEngine.UI.RawImage>();

            // Each item gets its own material instance from the Resources shader, with flags
            // telling the shader whether this is the first or the last item.
            _Shader = Resources.Load<Shader>("Materials/ModelMask");
            _Material = new Material(_Shader);
            _Material.SetInt("_IsFirst", ((Previous == null) ? 1 : 0));
            _Material.SetInt("_IsLast", (Next == null) ? 1 : 0);
            _Material.SetFloat("_Angle", Mathf.Tan(ANGLE));

            _Material.EnableKeyword("_RectWidth");
            _Material.EnableKeyword("_RectHeight");

            _Image.material = _Material;

            // The texture has no depth buffer; it is what the RawImage displays.
            _RenderTexture = new RenderTexture(TEXTURE_SIZE, TEXTURE_SIZE, 0);
            _RenderTexture.filterMode = FilterMode.Bilinear;
            _RenderTexture.Create();

            _Image.texture = _RenderTexture;
            // After this the RawImage shows the render texture with no material, so the mask is
            // applied only through Graphics.Blit.
            _Image.material = null;


            _Initiated = true;
        }

        UnityEngine.Vector3 _Position;
        UnityEngine.Material _Material;
        UnityEngine.Shader _Shader;
        UnityEngine.UI.RawImage _Image;

        protected override void OnEnable()
        {
            // OnEnable can run before the first Update, so initialisation happens here too, and
            // _Material exists for the code below.
            if (!_Initiated)
            {
                Initiate();
            }

            base.OnEnable();

            RenderTexture current = RenderTexture.active;

            // SOURCE is static: it is created once, filled white and shared as the blit source for
            // every item.
            if(SOURCE == null)
            {
                SOURCE = new RenderTexture(TEXTURE_SIZE, TEXTURE_SIZE, 0);
                SOURCE.filterMode = FilterMode.Bilinear;
                SOURCE.Create();

                RenderTexture.active = SOURCE;

                GL.Clear(true, true, Color.white);

                RenderTexture.active = current;
            }

            // Re-renders on every enable because the Width setter skips rendering while the object
            // is inactive.
            _Material.SetFloat("_RectWidth", Width);
            _Material.SetFloat("_RectHeight", Height);

            current = RenderTexture.active;

            RenderTexture.active = _RenderTexture;

            GL.Clear(true, true, Color.clear);

            RenderTexture.active = current;

            Graphics.Blit(SOURCE, _RenderTexture, _Material);


        }


        /* --- HANDLE WIDTH OFFSETS --- */

        public float GetWidth(float direction)
        {
            // With MaxWidth 800 and MinWidth 200, direction -0.5 gives 800 - 600 * 0.5 = 500.
            // Direction 2 gives -400, which Mathf.Max raises to 200, and direction 0 gives
            // MaxWidth.
            if (direction < 0)
            {
                direction *= -1;
            }

            return Mathf.Max(MinWidth, MaxWidth + (MinWidth - MaxWidth) * direction);
        }


        private UnityEngine.Vector2 GetPivot(float direction)
        {
            Vector2 start = new Vector2(0.5f, 0.5f);

            // Keep in mind we flip direction earlier
            if (direction < 0)
            {
                direction *= -1;

                start = Vector2.Lerp(start, new Vector2(1, 0.5f), direction);
            }
            else if (direction > 0)
            {
                start = Vector2.Lerp(start, new Vector2(0, 0.5f), direction);
            }

            return start;
        }

        private UnityEngine.Vector2 GetAnchor(float direction)
        {
            Vector2 start = new Vector2(0.5f, 0.0f);

            // Negative direction slides the anchor toward bottom-left, and zero or positive toward
            // bottom-right. Zero leaves (0.5, 0), and 0.5 gives (0.75, 0).
            if (direction < 0)
            {
                direction *= -1;
                start = Vector2.Lerp(start, new Vector2(0, 0.0f), direction);
            }
            else
            {
                start = Vector2.Lerp(start, new Vector2(1, 0.0f), direction);
            }

            return start;
        }

        public bool IsTouchGood(Vector3 position)
        {
            // Sizes are in world units. The x test takes transform.position as the left bound and
            // the scaled width as the right bound; only points inside that range get the
            // slanted-edge checks.
            float width = RectTransform.sizeDelta.x * RectTransform.transform.lossyScale.x;
            float height = RectTransform.sizeDelta.y * RectTransform.transform.lossyScale.y;

            if (position.x > this.transform.position.x && position.x < RectTransform.position.x + RectTransform.sizeDelta.x * RectTransform.transform.lossyScale.x)
            {
                // Edges lean by Tan(ANGLE) times the height. The right edge runs from bottom-right
                // up to a point offsetX further left, and non-first items get a left edge leaning
                // the opposite way.
                float offsetX = Mathf.Tan(ANGLE) * height;
                float isLeftSign = 1;

                if (!IsFirst)
                {
                    Vector2 p1 = new Vector2(RectTransform.position.x + offsetX, RectTransform.position.y);
                    Vector2 p2 = new Vector2(RectTransform.position.x, RectTransform.position.y + height);

                    isLeftSign = GetSide(p1, p2, position);
                }

                Vector2 p1n = new Vector2(RectTransform.position.x + width, RectTransform.position.y);
                Vector2 p2n = new Vector2(RectTransform.position.x + width - offsetX, RectTransform.position.y + height);

                // The point passes when the right-edge side value, negated and multiplied by the
                // left-edge sign (1 for the first item), is positive. A point exactly on an edge
                // gives zero and fails.
                return GetSide(p1n, p2n, position) * -1 * isLeftSign > 0;
            }

            return false;
        }

        static float GetSide(Vector2 p1, Vector2 p2, Vector2 k)
        {
            // Side test: zero on the line through p1 and p2, opposite signs on opposite sides.
            // With p1 (0,0) and p2 (0,1), k (1,0) gives 1 and k (-1,0) gives -1.
            return (k.x - p1.x) * (p2.y - p1.y) - (k.y - p1.y) * (p2.x - p1.x);
        }
    }




}

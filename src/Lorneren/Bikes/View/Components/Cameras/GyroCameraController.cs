using UnityEngine;

namespace Lorneren.Bikes.View.Components.Cameras
{
	/// <summary>
	/// AR without a marker: the camera keeps its place and turns with the device gyro, seeing with
	/// the field of view of the video background camera. Center turns the heading so the object is
	/// in front; the move and rotate components work on top of it as in marker mode.
	/// </summary>
	public class GyroCameraController : MonoBehaviour, ICameraController
	{
		private ObjectMoveComponent _MoveComponent;
		private ObjectRotateComponent _RotateComponent;
		private CameraTransform _CameraTransform;
		private Bounds _Bounds;
		private Quaternion _HeadingOffset = Quaternion.identity;

		public Camera VideoBackgroundCamera { get; set; }

		public CameraTransform CameraTransform
		{
			get
			{
				return _CameraTransform;
			}
			set
			{
				if(_CameraTransform != value)
				{
					_CameraTransform = value;
					_MoveComponent.CameraTransform = _CameraTransform;
					_RotateComponent.CameraTransform = _CameraTransform;
				}
			}
		}

		public Bounds Bounds
		{
			get
			{
				return _Bounds;
			}
			set
			{
				_Bounds = value;
				_MoveComponent.Bounds = _Bounds;
			}
		}

		public void Disable()
		{
			enabled = false;
		}

		public void Enable()
		{
			enabled = true;
		}

		/// <summary>
		/// Keeps the gyro's pitch and roll and only turns the heading toward the object's centre.
		/// </summary>
		public void Center()
		{
			Vector3 theToObject = _CameraTransform.ObjectRotation * _Bounds.center + _CameraTransform.ObjectPosition - _CameraTransform.Position;
			_HeadingOffset = Quaternion.Euler(0f, Quaternion.LookRotation(theToObject).eulerAngles.y - GetGyroRotation().eulerAngles.y, 0f);
			UpdateTransform();
		}

		void Awake()
		{
			_MoveComponent = gameObject.AddComponent<ObjectMoveComponent>();
			_RotateComponent = gameObject.AddComponent<ObjectRotateComponent>();
			CameraTransform = new CameraTransform();
		}

		void OnEnable()
		{
			Input.gyro.enabled = true;
			_MoveComponent.enabled = true;
			_RotateComponent.enabled = true;
		}

		void OnDisable()
		{
			_MoveComponent.enabled = false;
			_RotateComponent.enabled = false;
		}

		void OnDestroy()
		{
			if(_MoveComponent != null)
			{
				Destroy(_MoveComponent);
				_MoveComponent = null;
			}

			if(_RotateComponent != null)
			{
				Destroy(_RotateComponent);
				_RotateComponent = null;
			}
		}

		void Update()
		{
			UpdateTransform();
		}

		void UpdateTransform()
		{
			// Rotation turns the camera in place, so a pan by the move component is kept.
			_CameraTransform.Rotation = _HeadingOffset * GetGyroRotation();
			if(VideoBackgroundCamera != null)
			{
				_CameraTransform.FieldOfView = CameraUtils.CalculateFovFromProjectionMatrix(VideoBackgroundCamera.projectionMatrix);
			}
		}

		/// <summary>
		/// The gyro attitude in Unity's left-handed frame (z and w negated), turned so that a
		/// device lying face up has its back camera looking down.
		/// </summary>
		private static Quaternion GetGyroRotation()
		{
			Quaternion theAttitude = Input.gyro.attitude;
			return Quaternion.Euler(90f, 0f, 0f) * new Quaternion(theAttitude.x, theAttitude.y, -theAttitude.z, -theAttitude.w);
		}
	}
}

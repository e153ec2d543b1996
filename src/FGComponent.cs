using UnityEngine;

public abstract class FGComponent : MonoBehaviour
{
	/// <summary>
	/// Generic callback receiving the component that raised the event.
	/// </summary>
	public delegate void EventDelegate<T>( T source ) where T : FGComponent;

	#region Abstract methods

	///
    /// Updates the gesture recognizer. Called once per frame when the fingers have been updated.
    ///
    protected abstract void OnUpdate( FingerGestures.IFingerList touches );

	#endregion

	#region Messages

	// Override this in derived classes if you need to do any initialization in the Awake phase.
	// NOTES:
	// - don't forget to call base.Awake() in your override
	// - don't recognize gestures in this phase; use OnUpdate() instead
	protected virtual void Awake()
	{
	}

	// Override this in derived classes if you need to do any initialization in the Start phase.
	// NOTES:
	// - don't forget to call base.Start() in your override
	// - don't recognize gestures in this phase; use OnUpdate() instead
	protected virtual void Start()
	{
	}

	// Register to the OnFingersUpdated event (FingerGestures.OnFingersUpdated)
	// If you override this (in derived classes), make sure you call base.OnEnable() otherwise it will stop working.
	protected virtual void OnEnable()
	{
		// Subscribe on enable and unsubscribe on disable so a disabled or destroyed component is
		// never called back.
		FingerGestures.OnFingersUpdated += FingerGestures_OnFingersUpdated;
	}

	// Unregister from the OnFingersUpdated event (FingerGestures.OnFingersUpdated)
	// If you override this (in derived classes), make sure you call base.OnDisable() otherwise it will stop working.
	protected virtual void OnDisable()
	{
		FingerGestures.OnFingersUpdated -= FingerGestures_OnFingersUpdated;
	}

	void FingerGestures_OnFingersUpdated()
	{
		OnUpdate( FingerGestures.Touches );
	}

	#endregion
}

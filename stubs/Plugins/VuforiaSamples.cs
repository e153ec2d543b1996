// Stand-in for the Vuforia sample scripts (global namespace): DefaultTrackableEventHandler and GroundPlaneUI, plain.
// The handler registers with its target on Start and turns a status change into found (detected or tracked) / lost.
using UnityEngine;
using UnityEngine.Events;
using Vuforia;

public class DefaultTrackableEventHandler : MonoBehaviour, ITrackableEventHandler
{
    public UnityEvent OnTargetFound = new UnityEvent();
    public UnityEvent OnTargetLost = new UnityEvent();

    protected TrackableBehaviour mTrackableBehaviour;

    protected virtual void Start()
    {
        mTrackableBehaviour = GetComponent<TrackableBehaviour>();
        if (mTrackableBehaviour) mTrackableBehaviour.RegisterTrackableEventHandler(this);
    }

    public void OnTrackableStateChanged(TrackableBehaviour.Status previousStatus, TrackableBehaviour.Status newStatus)
    {
        if (newStatus == TrackableBehaviour.Status.DETECTED || newStatus == TrackableBehaviour.Status.TRACKED || newStatus == TrackableBehaviour.Status.EXTENDED_TRACKED)
            OnTrackingFound();
        else
            OnTrackingLost();
    }

    protected virtual void OnTrackingFound()
    {
        OnTargetFound.Invoke();
    }

    protected virtual void OnTrackingLost()
    {
        OnTargetLost.Invoke();
    }
}

/// <summary>The ground-plane sample's UI; the code only shows and hides its object.</summary>
public class GroundPlaneUI : MonoBehaviour
{
}

// Stand-in for the Vuforia sample scripts (global namespace): DefaultTrackableEventHandler and GroundPlaneUI, plain.
// The stand-in Vuforia tracks nothing, so the found / lost handlers are never reached from it.
using UnityEngine;
using UnityEngine.Events;
using Vuforia;

public class DefaultTrackableEventHandler : MonoBehaviour
{
    public UnityEvent OnTargetFound = new UnityEvent();
    public UnityEvent OnTargetLost = new UnityEvent();

    protected TrackableBehaviour mTrackableBehaviour;

    protected virtual void Start()
    {
        mTrackableBehaviour = GetComponent<TrackableBehaviour>();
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

using UnityEngine;

/// <summary>
/// Base class for recognizers that need to work with multiple fingers simultaneously but
/// whose events need to be associated with a single position.
/// For a multi-finger gesture recognizer this class can be used to act like a single-finger one, whose 
/// Start/Position properties track the centroids of multiple-fingers.
/// This can be useful in certain situations when implementing a tap for example : 
/// since the fingers aren't guaranteed to all contact the screen exactly in the same frame, calculating the 
/// true centroid should only start once all fingers have contacted the screen.
/// This class provides all the boilerplate code needed to achieve this.
/// </summary>
public abstract class AveragedGestureRecognizer : GestureRecognizer
{
    /// <summary>
    /// Value reported to the base class as the number of fingers the gesture needs.
    /// </summary>
    public int RequiredFingerCount = 1;

    /// <summary>
    /// Both start at zero; subclasses are expected to write averaged finger positions through the
    /// protected setters.
    /// </summary>
    private Vector2 startPos = Vector2.zero, pos = Vector2.zero;

    protected override int GetRequiredFingerCount()
    {
        return RequiredFingerCount;
    }

    public Vector2 StartPosition
    {
        get { return startPos; }
        protected set { startPos = value; }
    }

    public Vector2 Position
    {
        get { return pos; }
        protected set { pos = value; }
    }
}

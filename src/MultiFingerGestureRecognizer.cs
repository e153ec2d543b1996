/*
 * Keeps one start position and one current position per required finger in two parallel arrays,
 * sized in Start from GetRequiredFingerCount. OnFingerCountChanged reallocates both, discarding
 * any stored positions.
 */
using UnityEngine;

/// <summary>
/// Abstract base class for gesture recognizers that require a specific, constant number of fingers.
/// </summary>
public abstract class MultiFingerGestureRecognizer : GestureRecognizer
{
	private Vector2[] startPos;
	private Vector2[] pos;

	protected Vector2[] StartPosition
	{
		get { return startPos; }
		set { startPos = value; }
	}

	protected Vector2[] Position
	{
		get { return pos; }
		set { pos = value; }
	}

	protected override void Start()
	{
		base.Start();

		OnFingerCountChanged( GetRequiredFingerCount() );
	}

	protected void OnFingerCountChanged( int fingerCount )
	{
		StartPosition = new Vector2[ fingerCount ];
		Position = new Vector2[ fingerCount ];
	}

	public int RequiredFingerCount
	{
		get { return GetRequiredFingerCount(); }
	}

	/// <summary>
	/// Throws if index is outside the arrays last allocated in Start or by OnFingerCountChanged.
	/// </summary>
	public Vector2 GetPosition( int index )
	{
		return pos[ index ];
	}

	public Vector2 GetStartPosition( int index )
	{
		return startPos[ index ];
	}
}

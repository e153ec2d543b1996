// Stand-in for the FingerGestures plug-in's global class name: the same class as the maker's copy
// Alsanex.UnityLib.Input.FingerGestures, so FGComponent, HitArea and the views reach its statics and nested types
// (IFingerList, SwipeDirection) under either name.
public class FingerGestures : Alsanex.UnityLib.Input.FingerGestures
{
}

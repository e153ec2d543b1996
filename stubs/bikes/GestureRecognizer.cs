// Stand-in for the FingerGestures plug-in's GestureRecognizer (global namespace): the base of the recognizers in
// src/, which tell it how many fingers they need.
public abstract class GestureRecognizer : FGComponent
{
    protected abstract int GetRequiredFingerCount();
}

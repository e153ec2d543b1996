/*
 * Declares an empty UIBehaviour subclass that adds no fields or logic.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Lorneren.Bikes.View.Components
{
    public class BlockerView : UIBehaviour
    {
    }
}

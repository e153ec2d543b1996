/*
 * A fade-transition view item with a title and an empty, overridable Dispose.
 */
using Alsanex.UnityLib.UI;

namespace Lorneren.Bikes.View.Components {
    public class NavigatorViewItem : BaseFadeTransitionBehavior {
        public string Title = "";

        public virtual void Dispose() {

        }

    }
}

// Replaces the DOTween Pro components the game calls. Their tweens are authored in the scenes, which are not here;
// as in DOTween Pro, a DOTweenAnimation's tweens are targeted at its GameObject, and it rewinds or restarts those.
using DG.Tweening.Core;
using UnityEngine;

namespace DG.Tweening
{
    public class DOTweenAnimation : MonoBehaviour
    {
        public void DORewind() { TweenManager.ForTarget(gameObject, t => { t.Rewind(true); return true; }); }

        // fromHere would rebuild the authored tween from the current value; with no authored tween both are a restart.
        public void DORestart(bool fromHere) { TweenManager.ForTarget(gameObject, t => { t.Restart(true); return true; }); }
    }

    // Pro's manager of the DOTween components on its GameObject; the game only enables it.
    public class DOTweenVisualManager : MonoBehaviour { }
}

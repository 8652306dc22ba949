// Stand-in for DOTween Pro's DOTweenAnimation component (DG.Tweening): the animation's id and its end text, as src reads and writes them.
using UnityEngine;

namespace DG.Tweening
{
    public class DOTweenAnimation : MonoBehaviour
    {
        public string id = "";
        public string endValueString = "";
    }
}

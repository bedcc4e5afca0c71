// Stand-in for Coffee.UIEffects (UIEffect package): the shine effect's factor as state only.
using UnityEngine.UI;

namespace Coffee.UIEffects
{
    public class UIShiny : UIBehaviour
    {
        public float effectFactor { get; set; }
    }
}

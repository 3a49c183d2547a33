// Stand-in for two UI packages the scripts use: a shadow effect (LeTai.TrueShadow) and a switch
// (Michsky.UI.ModernUIPack), as plain components with the members the scripts read and set.
using UnityEngine;

namespace LeTai.TrueShadow
{
    public class TrueShadow : Behaviour
    {
        public bool Inset;
        public Color Color = Color.black;
    }
}

namespace Michsky.UI.ModernUIPack
{
    public class SwitchManager : MonoBehaviour
    {
        public bool isOn;
    }
}

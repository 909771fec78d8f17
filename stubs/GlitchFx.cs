// Stand-in for the GlitchFx screen effect: plain, in memory. The intensity is kept as a value;
// nothing is drawn.
using UnityEngine;

public class GlitchFx : MonoBehaviour
{
    public float intensity;
}

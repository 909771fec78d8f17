// Stand-in for SpriteGlow's SpriteGlowEffect: plain, in memory. The outline width is kept as a
// value; nothing glows.
using UnityEngine;

namespace SpriteGlow
{
    public class SpriteGlowEffect : MonoBehaviour
    {
        public int OutlineWidth = 1;
    }
}

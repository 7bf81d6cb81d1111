// Stand-in for Knife HDRP Outline's per-object outline component (Knife.HDRPOutline.Core): keeps its colour and material.
using UnityEngine;

namespace Knife.HDRPOutline.Core
{
    public class OutlineObject : MonoBehaviour
    {
        public Color Color { get; set; } = Color.white;

        public Material Material { get; set; }
    }
}

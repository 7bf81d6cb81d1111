// Stand-in for Unity Starter Assets' ThirdPersonController (StarterAssets); the project only turns it on and off.
using UnityEngine;

namespace StarterAssets
{
    /// <summary>
    /// This body is empty, so nothing moves the character, unlike Starter Assets' controller, which
    /// does so from input each frame.
    /// </summary>
    public class ThirdPersonController : MonoBehaviour
    {
    }
}

using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Rendering.HighDefinition;
/// <summary>
/// Switches the HDRP Visual Environment override in the scene's global Volume.
/// </summary>
public class DisableVisualEnvironment : MonoBehaviour
{
    public void TurnOffVisualEnvironment()
    {
        // Find the global Volume in the scene
        Volume globalVolume = System.Array.Find(FindObjectsOfType<Volume>(), v => v.isGlobal);
        // Array.Find returns null when no Volume is global. When several are global, the first in
        // FindObjectsOfType order is used, and that order is not guaranteed.
        if (globalVolume == null || !globalVolume.isGlobal)
        {
            Debug.LogError("No global volume found in the scene.");
            return;
        }

        // Get the VolumeProfile assigned to the global Volume
        VolumeProfile volumeProfile = globalVolume.profile;
        // Leaves the scene unchanged if the Volume has no profile.
        if (volumeProfile == null)
        {
            Debug.LogError("No volume profile assigned to the global volume.");
            return;
        }

        // Check if the volume profile has the Visual Environment component
        if (volumeProfile.TryGet(out VisualEnvironment visualEnvironment))
        {
            // Override all parameters for the Visual Environment
            visualEnvironment.SetAllOverridesTo(true);

            // Deactivate the Visual Environment
            visualEnvironment.active = false;

            Debug.Log("Visual Environment overrides turned off.");
        }
        else
        {
            // The component is not added when missing; only a warning is logged.
            Debug.LogWarning("Visual Environment component not found in the VolumeProfile.");
        }
    }

    /// <summary>
    /// Same lookup as TurnOffVisualEnvironment; only the active flag differs.
    /// </summary>
    public void TurnOnVisualEnvironment()
    {
        // Find the global Volume in the scene
        Volume globalVolume = System.Array.Find(FindObjectsOfType<Volume>(), v => v.isGlobal);
        if (globalVolume == null || !globalVolume.isGlobal)
        {
            Debug.LogError("No global volume found in the scene.");
            return;
        }

        // Get the VolumeProfile assigned to the global Volume
        VolumeProfile volumeProfile = globalVolume.profile;
        if (volumeProfile == null)
        {
            Debug.LogError("No volume profile assigned to the global volume.");
            return;
        }

        // Check if the volume profile has the Visual Environment component
        if (volumeProfile.TryGet(out VisualEnvironment visualEnvironment))
        {
            // Override all parameters for the Visual Environment
            visualEnvironment.SetAllOverridesTo(true);

            // Activate the Visual Environment
            visualEnvironment.active = true;

            Debug.Log("Visual Environment overrides turned on.");
        }
        else
        {
            Debug.LogWarning("Visual Environment component not found in the VolumeProfile.");
        }


    }
}

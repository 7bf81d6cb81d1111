/*
 * Tells the nearest ContextualMenu above this object that a child panel is open, so the menu
 * ignores outside clicks until this object is disabled or destroyed.
 */
using UnityEngine;

// Helper script


public class ContextualMenuChild : MonoBehaviour
{
    ContextualMenu contextualMenu;

    private void Start()
    {
        if (transform.parent != null)
        {
            var parentGameObject = transform.parent.gameObject;

            if (parentGameObject != null)
            {
                // The search starts at the parent itself and then goes up the hierarchy.
                contextualMenu = parentGameObject.GetComponentInParent<ContextualMenu>();
            }
        }

        if (contextualMenu != null)
            contextualMenu.childOpen = true;
    }

    private void OnDisable()
    {
        // The flag is cleared on disable as well as on destroy, so the menu can close again either
        // way.
        if (contextualMenu != null)
            contextualMenu.childOpen = false;

    }

    private void OnDestroy()
    {
        if (contextualMenu != null)
            contextualMenu.childOpen = false;
    }
}

/*
 * Base for menu panels: initializing looks up the other managers, and RebuildContentLayout forces
 * layout on every child RectTransform, then on the menu itself.
 */
using UnityEngine;
using UnityEngine.UI;
using TalteTix;

/// <summary>
/// Use Template > Menu
/// </summary>
public abstract class Menu : Manager
{
    public override void Initialize()
    {
        FindManagers();
    }

    public void RebuildContentLayout()
    {
        foreach (RectTransform t in GetComponentsInChildren<RectTransform>())
        {
            LayoutRebuilder.ForceRebuildLayoutImmediate(t);
        }
        LayoutRebuilder.ForceRebuildLayoutImmediate(GetComponent<RectTransform>());
    }

    /// <summary>
    /// Empty hooks for subclasses; MenuSelector calls OnSelected each time it shows a menu.
    /// </summary>
    public virtual void OnSelected() { }
    public virtual void OnDeselected() { }
    public virtual void ClosePopUps() { }

    //--
    public virtual void Close()
    {
        Destroy(gameObject);
    }
}

/*
 * Works as a tab container in which each serialized entry pairs a toggle with a sub-menu; turning
 * a toggle on shows its menu and hides the others. Initialize prepares every sub-menu and wires
 * its toggle, then leaves nothing selected, so SelectMenu must be called to choose what is shown.
 * Close closes each sub-menu before destroying itself.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Use Template > MenuSelector
/// </summary>
public class MenuSelector : Menu
{
    [Serializable]
    private struct MenuItem
    {
        public Toggle Toggle;
        public Menu Menu;
    }

    [SerializeField] private List<MenuItem> menuItems;
    private int menuSelectedIndex;

    //--
    public override void Initialize()
    {
        base.Initialize();

        foreach (MenuItem menuItem in menuItems)
        {
            menuItem.Menu.Initialize();

            menuItem.Toggle.onValueChanged.AddListener(delegate (bool value)
            {
                if (value)
                {
                    // The index is found by matching toggles when the click happens, so an entry's
                    // list position decides which menu gets selected.
                    int menuIndex = menuItems.FindIndex(delegate (MenuItem projectMenuToFind)
                    {
                        return projectMenuToFind.Toggle == menuItem.Toggle;
                    });
                    SelectMenu(menuIndex);
                }
            });

            // Every sub-menu starts active; the first SelectMenu call deactivates the others.
            menuItem.Menu.gameObject.SetActive(true);
        }

        // -1 means nothing is selected, so any valid first index passes the change check in
        // SelectMenu.
        menuSelectedIndex = -1;
    }

    //--
    public void SelectMenu(Type menuType)
    {
        // Compares exact runtime types, so a subclass of menuType is not matched.
        int menuIndex = menuItems.FindIndex(delegate (MenuItem menuItem)
        {
            return menuItem.Menu.GetType() == menuType;
        });

        SelectMenu(menuIndex);
    }

    public void SelectMenu(int menuToSelectIndex)
    {
        // Reselecting the current index does nothing, so OnSelected is not called twice in a row.
        if (menuItems.Count > 0 && menuToSelectIndex < menuItems.Count && menuSelectedIndex != menuToSelectIndex)
        {
            menuSelectedIndex = menuToSelectIndex;

            // Set without notify so the toggle's own listener does not re-enter SelectMenu.
            menuItems[menuSelectedIndex].Toggle.SetIsOnWithoutNotify(true);

            foreach (MenuItem menuItem in menuItems)
            {
                int i = menuItems.FindIndex(delegate (MenuItem projectMenuToFind)
                {
                    return projectMenuToFind.Toggle == menuItem.Toggle;
                });
                if (i == menuSelectedIndex)
                {
                    menuItem.Menu.gameObject.SetActive(true);
                    menuItem.Menu.OnSelected();
                }
                else
                {
                    menuItem.Menu.gameObject.SetActive(false);
                }
            }
        }
    }

    //--
    public override void Close()
    {
        for (int i = 0; i < menuItems.Count; i++)
        {
            menuItems[i].Menu.Close();
        }

        base.Close();
    }
}

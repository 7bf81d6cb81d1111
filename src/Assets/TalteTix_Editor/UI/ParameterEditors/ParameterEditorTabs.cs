/*
 * Pairs toggles with tab pages, keeping the selected tab visible and the others hidden. Initialize
 * wires each toggle to fade and activate its own tab and to report its index to the callback. It
 * then initializes every tab with the data item id and selects the starting tab without firing
 * callbacks. Close closes all tabs, empties the list and destroys this object.
 */
using System.Collections.Generic;
using TriLibCore.Extensions;
using UnityEngine;
using UnityEngine.UI;

public class ParameterEditorTabs : MonoBehaviour
{
    public delegate void TabChanged(int tabIndex);

    [System.Serializable]
    struct ParameterEditorToggleAndTab
    {
        public Toggle Toggle;
        public ParameterEditorTab ParameterEditorTab;
    }

    [SerializeField] private List<ParameterEditorToggleAndTab> parameterEditorToggleAndTabs;

    public void Initialize(int tabIndexSelected, TabChanged tabChangedCallback, System.Guid dataItemId)
    {
        foreach (ParameterEditorToggleAndTab parameterEditorToggleAndTab in parameterEditorToggleAndTabs)
        {
            parameterEditorToggleAndTab.Toggle.onValueChanged.AddListener(delegate (bool value)
            {
                // The index is looked up by toggle reference when the toggle changes, so it is
                // that pair's position in the list.
                int index = parameterEditorToggleAndTabs.FindIndex(parameterEditorTabToggleToFind => parameterEditorTabToggleToFind.Toggle == parameterEditorToggleAndTab.Toggle);
                if (index < parameterEditorToggleAndTabs.Count)
                {
                    parameterEditorToggleAndTabs[index].ParameterEditorTab.GetComponent<UiFadeCanvas>().SetVisibility(value);
                    parameterEditorToggleAndTabs[index].ParameterEditorTab.gameObject.SetActive(value);
                }
                // Runs both when a toggle turns on and when it turns off, so the callback can also
                // receive the index of a tab being deselected.
                tabChangedCallback(index);
            });

            parameterEditorToggleAndTab.ParameterEditorTab.Initialize(dataItemId);
        }

        // Runs after every tab is initialized, so each tab's Initialize has run before it is shown
        // or hidden.
        SelectTab(tabIndexSelected);
    }

    public void SelectTab(int tabIndex)
    {
        for (int index = 0; index < parameterEditorToggleAndTabs.Count; index++)
        {
            // SetIsOnWithoutNotify keeps this from invoking the listeners or the callback. An
            // index outside 0..Count-1, such as -1, hides every tab.
            parameterEditorToggleAndTabs[index].Toggle.SetIsOnWithoutNotify(tabIndex == index);
            parameterEditorToggleAndTabs[index].ParameterEditorTab.GetComponent<UiFadeCanvas>().SetVisibility(tabIndex == index);
            parameterEditorToggleAndTabs[index].ParameterEditorTab.gameObject.SetActive(tabIndex == index);
        }
    }

    public void Close()
    {
        foreach (ParameterEditorToggleAndTab parameterEditorToggleAndTab in parameterEditorToggleAndTabs)
        {
            parameterEditorToggleAndTab.ParameterEditorTab.Close();
        }
        // Emptying the list keeps a later SelectTab from reaching tabs that are already closed.
        parameterEditorToggleAndTabs.Clear();

        Destroy(gameObject);
    }
}

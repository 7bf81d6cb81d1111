/*
 * Specializes a control panel item into a container that lays out other items. It reads the
 * group's type, alignment and fit mode from its data item and applies them to the layout
 * components on its Content. It re-applies alignment and fit mode whenever those settings change.
 * Member items call UpdateCellSize when their size changes, so a grid group can widen its cells to
 * fit them.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ControlPanelGroup : ControlPanelItem
{
    /// <summary>
    /// The base call must come first because it sets Item and Content, which everything below
    /// reads.
    /// </summary>
    public override void Initialize(ControlPanelWindow controlPanelWindow, System.Guid ItemId)
    {
        base.Initialize(controlPanelWindow, ItemId);
        UpdateAlignment();
        UpdateFitMode();
        (Item as TalteTix.DataControlPanelGroup).GetSettingAlignement().ValueChanged += OnAlignmentValueChanged;
        (Item as TalteTix.DataControlPanelGroup).GetSettingFitMode().ValueChanged += OnFitModeValueChanged;
    }

    private void UpdateAlignment()
    {
        // Content must carry the layout component that matches the group type. A type not listed
        // here leaves the alignment unchanged.
        switch ((Item as TalteTix.DataControlPanelGroup).GetGroupType())
        {
            case TalteTix.DataControlPanelGroup.GroupTypes.Grid:
                Content.GetComponent<GridLayoutGroup>().childAlignment = (Item as TalteTix.DataControlPanelGroup).GetAlignement();
                break;

            case TalteTix.DataControlPanelGroup.GroupTypes.Vertical:
                Content.GetComponent<VerticalLayoutGroup>().childAlignment = (Item as TalteTix.DataControlPanelGroup).GetAlignement();
                break;

            case TalteTix.DataControlPanelGroup.GroupTypes.Horizontal:
                Content.GetComponent<HorizontalLayoutGroup>().childAlignment = (Item as TalteTix.DataControlPanelGroup).GetAlignement();
                break;
        }
    }

    private void UpdateFitMode()
    {
       // Only the vertical fit is driven by the setting; horizontal fit keeps whatever the prefab
       // sets.
       Content.GetComponent<ContentSizeFitter>().verticalFit = (Item as TalteTix.DataControlPanelGroup).GetFitMode();
    }

    /// <summary>
    /// This only does something for grid groups. The cell size becomes the largest width and the
    /// largest height among loaded members, never below 100 by 100. For example, members of 80x120
    /// and 150x60 give cells of 150x120. Unloaded members are skipped.
    /// </summary>
    public void UpdateCellSize()
    {
        if ((Item as TalteTix.DataControlPanelGroup).GetGroupType() == TalteTix.DataControlPanelGroup.GroupTypes.Grid)
        {
            List<TalteTix.DataControlPanelItem> members = ManagerControlPanel.GetGroupMembers(Item.Id);
            Vector2 size = new Vector2(100, 100);
            foreach (TalteTix.DataControlPanelItem member in members)
            {
                if (member.Loaded)
                {
                    var memberSize = member.ControlPanelItem.GetCurrentSize();
                    if (memberSize.x > size.x)
                    {
                        size.x = memberSize.x;
                    }
                    if(memberSize.y > size.y)
                    {
                        size.y = memberSize.y;
                    }
                }
            }
            Content.gameObject.GetComponent<GridLayoutGroup>().cellSize = size;
        }
    }

    private void OnAlignmentValueChanged(object obj, System.EventArgs args)
    {
        UpdateAlignment();
    }

    private void OnFitModeValueChanged(object obj, System.EventArgs args)
    {
        UpdateFitMode();
    }

    /// <summary>
    /// Group handlers are removed before base.Close, which removes the base handlers and destroys
    /// the object.
    /// </summary>
    public override void Close()
    {
        (Item as TalteTix.DataControlPanelGroup).GetSettingFitMode().ValueChanged -= OnFitModeValueChanged;
        (Item as TalteTix.DataControlPanelGroup).GetSettingAlignement().ValueChanged -= OnAlignmentValueChanged;
        base.Close();
    }

}

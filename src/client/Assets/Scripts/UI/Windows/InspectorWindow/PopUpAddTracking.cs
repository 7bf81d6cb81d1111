/*
 * Pop-up for adding a FreeD or Antilatency tracking to one object. The info text and which buttons
 * are visible depend on the license flag TrackingEnable. Each button queues an AddTracking command
 * with its tracking type and then closes the pop-up.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

using TalteTix;

public class PopUpAddTracking : ContextualMenu
{
    [SerializeField]
    private TMP_Text textInfo;
    [SerializeField]
    private Button buttonAddFreeD;
    [SerializeField]
    private Button buttonAddLitAntilatency;

    public void Initialize(Guid dataObjectId)
    {
        base.Initialize();

        DataObject dataObject = ManagerObjects.GetDataObject(dataObjectId);

        if (ManagerApplication.DataApplication.TrackingEnable)
        {
            textInfo.SetText("Add tracking system");
            // The exact type comparison means only objects whose type is exactly
            // DataObjectVirtualCamera skip this activation. In that case the FreeD button keeps
            // its prefab state.
            if(dataObject.GetType() != typeof(DataObjectVirtualCamera))
            {
                buttonAddFreeD.gameObject.SetActive(true);
            }
        }
        else
        {
            // Without the tracking license both add buttons are hidden.
            textInfo.SetText("Tracking not include in this license");
            buttonAddFreeD.gameObject.SetActive(false);
            buttonAddLitAntilatency.gameObject.SetActive(false);
        }

        // Listeners are added in every case; a hidden button simply cannot be clicked.
        buttonAddFreeD.onClick.AddListener(delegate ()
        {
            ManagerCommands.AddCommand<ManagerCommands.AddTracking>(new ManagerCommands.AddTracking(dataObjectId, typeof(DataTrackingFreeD)));
            Close();
        });

        buttonAddLitAntilatency.onClick.AddListener(delegate ()
        {
            ManagerCommands.AddCommand<ManagerCommands.AddTracking>(new ManagerCommands.AddTracking(dataObjectId, typeof(DataTrackingAntilatency)));
            Close();
        });
    }

    public override void Close()
    {
        base.Close();
    }
}

/*
 * Drives a control panel item bound to one mixer: a duration field, a monitor showing the mixer's
 * texture, and blinking of a linked fade/move trigger button while the mixer transitions.
 * Initialize resolves the linked trigger item by the id stored on the mixer item. It then starts a
 * coroutine that waits until that trigger's button component can be fetched. UpdateSource looks
 * the mixer up by SourceId and refreshes the duration text and the monitor. Update polls the mixer
 * every frame once both the mixer and the button are known.
 */
using System;
using System.Collections;
using System.Globalization;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ControlPanelMixer : ControlPanelItem
{
    [SerializeField] TMP_InputField inputFieldDuration;
    [SerializeField] RawImage rawImageMonitor;
    
    TalteTix.DataMixer dataMixer;
    TalteTix.DataControlPanelTrigger controlPanelTriggerFade;
    ControlPanelButton buttonFadeMove;

    public override void Initialize(ControlPanelWindow controlPanelWindow, Guid itemId)
    {
        base.Initialize(controlPanelWindow, itemId);

        controlPanelTriggerFade = ManagerControlPanel.GetCurrentLayout().GetItem((Item as TalteTix.DataControlPanelMixer).ControlPanelTriggerFadeId) as TalteTix.DataControlPanelTrigger;

        // Accepts a comma or a point as the decimal separator and parses with invariant culture,
        // so "1,5" becomes 1.5. Invalid text leaves the duration unchanged, and the field is
        // always rewritten from the stored value with one decimal.
        inputFieldDuration.onEndEdit.AddListener((value) =>
        {
            value = value.Replace(",", ".");
            if(float.TryParse(value, NumberStyles.AllowDecimalPoint|NumberStyles.Float, CultureInfo.InvariantCulture, out float number))
            {
                (Item as TalteTix.DataControlPanelMixer).GetPropertyDuration().Value = number;
            }
            inputFieldDuration.SetTextWithoutNotify((Item as TalteTix.DataControlPanelMixer).GetDuration().ToString("0.0"));
        });

        StartCoroutine(WaitButtonFadeLoaded());
    }

    /// <summary>
    /// The waits run in order, so each step only dereferences values the previous wait showed to be
    /// non-null.
    /// </summary>
    IEnumerator WaitButtonFadeLoaded()
    {
        yield return new WaitUntil(() => controlPanelTriggerFade != null);
        yield return new WaitUntil(() => controlPanelTriggerFade.ControlPanelItem != null);
        yield return new WaitUntil(() => controlPanelTriggerFade.ControlPanelItem.gameObject != null);
        
        buttonFadeMove = controlPanelTriggerFade.ControlPanelItem.gameObject.GetComponent<ControlPanelButton>(); 
    }

    public override void UpdateSource()
    {
        base.UpdateSource();
        dataMixer = ManagerMixers.GetDataMixer(SourceId);
        if(dataMixer != null)
        {
            inputFieldDuration.SetTextWithoutNotify((Item as TalteTix.DataControlPanelMixer).GetDuration().ToString("0.0"));
        }
        else
        {
            // With no mixer found, the field shows 1.0 instead of the item's stored duration.
            inputFieldDuration.SetTextWithoutNotify("1.0");
        }
        UpdateMonitor();
    }

    void UpdateMonitor()
    {
        if (dataMixer != null)
        {
            rawImageMonitor.color = Color.white;
            rawImageMonitor.texture = ManagerTextures.GetDataTextureSource(dataMixer.Id).Texture;
        }
        else
        {
            rawImageMonitor.color = Color.black;
            // A black tint over a fresh 2×2 texture stands for no mixer.
            rawImageMonitor.texture = new Texture2D(2, 2);
        }
    }
    
    void Update()
    {
        if (dataMixer != null && buttonFadeMove != null)
        {
            buttonFadeMove.SetBlinking(dataMixer.DoTransition);
        }
    }

    public override void Close()
    {
        base.Close();
    }
}

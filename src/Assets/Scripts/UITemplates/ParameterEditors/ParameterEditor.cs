/*
 * Base for the UI editors bound to a DataParameter. It shows the parameter's label, keeps that
 * label and the link button's color in step with the parameter's events, and opens a link pop-up
 * from the button. Subclasses call base.Initialize first, then read their typed value and override
 * OnDataParameterValueChanged to refresh their control on model changes. They report user edits
 * through OnValueChanging for intermediate values and OnValueChanged for committed ones. Close
 * unhooks the parameter events and destroys the object.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public abstract class ParameterEditor : MonoBehaviour
{
    [SerializeField] private TMP_Text label;
    [SerializeField] private Button buttonDataLink;
    [SerializeField] private Color colorDataLinkOn;
    /// <summary>
    /// Captured from the button's image at initialization, so the color set in the prefab serves as
    /// the unlinked color.
    /// </summary>
    private Color colorDataLinkOff;

    public string Name { get; set; }

    private Guid dataItemId;
    private TalteTix.DataParameter dataParameter;

    private PopUpLinkEditor popUpLinkEditor;

    public event EventHandler ValueChanging;
    public event EventHandler ValueChanged;

    public virtual void Initialize(TalteTix.DataParameter dataParameter, Guid dataItemId)
    {
        this.dataParameter = dataParameter;
        this.dataItemId = dataItemId;

        // A null parameter gives a bare editor: no label is set from data and the link button is
        // hidden.
        if (dataParameter != null)
        {
            label.SetText(dataParameter.Label);
            
            if (buttonDataLink != null)
            {
                // The button is shown only for linkable parameters, but its listener and colors
                // are set up in either case.
                buttonDataLink.gameObject.SetActive(dataParameter.Linkable);
                buttonDataLink.onClick.AddListener(OpenPopUpLink);
                colorDataLinkOff = buttonDataLink.GetComponent<Image>().color;
            }

            dataParameter.LabelChanged += OnDataParameterNameChanged;
            dataParameter.ValueChanged += OnDataParameterValueChanged;
            dataParameter.LinkedValueChanged += OnDataParameterLinkedValueChanged;

            UpdateButtonDatalinkColors();
        }
        else
        {
            if (buttonDataLink != null)
            {
                buttonDataLink.gameObject.SetActive(false);
            }
        }
    }

    public void SetLabel(string value)
    {
        label.SetText(value);
    }

    private void UpdateButtonDatalinkColors()
    {
        if (buttonDataLink != null)
        {
            if (dataParameter.Linked)
            {
                buttonDataLink.GetComponent<Image>().color = colorDataLinkOn;
            }
            else
            {
                buttonDataLink.GetComponent<Image>().color = colorDataLinkOff;
            }
        }
    }

    private void OnDataParameterNameChanged(object obj, EventArgs args)
    {
        label.SetText((obj as TalteTix.DataParameter).Label);
    }

    private void OnDataParameterLinkedValueChanged(object obj, EventArgs args)
    {
        UpdateButtonDatalinkColors();
    }

    private void OpenPopUpLink()
    {
        Transform rootCanvasTransform = transform;
        Canvas rootCanvas = GetComponentInParent<Canvas>();
        if (rootCanvas != null)
        {
            rootCanvasTransform = rootCanvas.rootCanvas.transform;
        }

        // Parented to the root canvas when one exists, so the pop-up sits at the top of the canvas
        // hierarchy; otherwise it falls back to the editor's own transform.
        popUpLinkEditor = (Instantiate(Resources.Load("UI/Common/ParameterEditors/PopUpLinkEditor"), rootCanvasTransform) as GameObject).GetComponent<PopUpLinkEditor>();
        popUpLinkEditor.Initialize(dataItemId, dataParameter.Name);
    }

    //--
    public virtual void OnDataParameterValueChanged(object obj, EventArgs args) { }

    //--
    public void OnValueChanging()
    {
        // Both events send the editor as sender with null args, so listeners must read any data
        // from the sender.
        ValueChanging?.Invoke(this, null);
    }

    public void OnValueChanged()
    {
        ValueChanged?.Invoke(this, null);
    }

    //--
    public virtual void Close()
    {
        if (popUpLinkEditor != null)
        {
            popUpLinkEditor.Close();
        }

        if (dataParameter != null)
        {
            dataParameter.LabelChanged -= OnDataParameterNameChanged;
            dataParameter.ValueChanged -= OnDataParameterValueChanged;
            dataParameter.LinkedValueChanged -= OnDataParameterLinkedValueChanged;
        }

        if(gameObject != null)
        {
            Destroy(gameObject);
        }
    }

    private void OnDestroy()
    {
        // Destroy from Close leads back here, so Close runs again; removing handlers already
        // removed has no effect.
        Close();
    }
}

/*
 * Edits a DataParameterString through a text field with an optional delete button. Text is pushed
 * into the field without notify. An edit is committed only when editing ends with text that
 * differs from the cached Value, and a commit raises OnValueChanging and then OnValueChanged.
 * Changes made on the data side come back through OnDataParameterValueChanged.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using TalteTix;

public class ParameterEditorInputField : ParameterEditor
{
    [SerializeField] private TMP_InputField inputField;
    [SerializeField] private Button buttonDelete;
    public bool DeleteEnable { set { buttonDelete.gameObject.SetActive(value); } }
    public string Value { get; set; }

    public delegate void RemovePressed(DataParameter dataParameter);
    public RemovePressed RemovePressedCallBack;

    DataParameterString dataParameterString;
    public override void Initialize(DataParameter dataParameter, System.Guid dataItemId)
    {
        base.Initialize(dataParameter, dataItemId);

        dataParameterString = dataParameter as DataParameterString;

        Value = dataParameterString.Value;
        inputField.SetTextWithoutNotify(Value);
        inputField.onEndEdit.AddListener(delegate (string value)
        {
            // Compares with the cached Value, so ending an edit without changing the text raises
            // no events.
            if (Value != value)
            {
                Value = value;

                OnValueChanging();
                OnValueChanged();
            }
        });
        buttonDelete.onClick.AddListener(delegate
        {
            // Passes the parameter itself so the owner can tell which entry to remove.
            // RemovePressedCallBack must be assigned before the button is clicked.
            RemovePressedCallBack(dataParameter);
        }
        );
        

        inputField.readOnly = dataParameterString.ReadOnly;
    }

    public override void OnDataParameterValueChanged(object obj, System.EventArgs args)
    {
        Value = (obj as DataParameterString).Value;
        inputField.SetTextWithoutNotify(Value);
    }

    public override void Close()
    {
        base.Close();
    }
}

/*
 * Shows the value of a DataParameterString as text; Initialize writes the current value and
 * OnDataParameterValueChanged rewrites it whenever the data changes.
 */
using TMPro;
using UnityEngine;
using TalteTix;

public class ParameterEditorInfos : ParameterEditor
{
    [SerializeField] private TMP_Text text;

    private DataParameterString dataParameterString;

    public void Initialize(DataParameter dataParameter)
    {
        base.Initialize(dataParameter, System.Guid.Empty);

        // The parameter must be a DataParameterString; any other type gives null here and the next
        // line throws.
        dataParameterString = dataParameter as DataParameterString;

        UpdateText(dataParameterString.Value);
    }

    public override void OnDataParameterValueChanged(object obj, System.EventArgs args)
    {
        UpdateText((obj as DataParameterString).Value);
    }

    void UpdateText(string infos)
    {
        text.SetText(infos);
    }

    public override void Close()
    {
        base.Close();
    }
}

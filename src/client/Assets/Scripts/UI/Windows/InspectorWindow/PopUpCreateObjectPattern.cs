/*
 * Pop-up that collects a 3D grid of counts and spacings for building a pattern from the selected
 * object. The fields start at 1 and 1.0. Ending an edit in any field re-parses all three fields of
 * its group into count or distance. The create button re-parses both groups and then queues a
 * CreateObjectPattern command with the selected object's Id.
 */
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using TalteTix;
public class PopUpCreateObjectPattern : ContextualMenu
{
    [SerializeField]
    private TMP_InputField inputFieldCountX;
    [SerializeField]
    private TMP_InputField inputFieldCountY;
    [SerializeField]
    private TMP_InputField inputFieldCountZ;

    [SerializeField]
    private TMP_InputField inputFieldDistanceX;
    [SerializeField]
    private TMP_InputField inputFieldDistanceY;
    [SerializeField]
    private TMP_InputField inputFieldDistanceZ;

    [SerializeField]
    private Button buttonCreateObjectPattern;

    /// <summary>
    /// Both vectors start at zero and are filled only by SetCount and SetDistance. The create
    /// button runs those two first, so it works from the field text at the moment of the click.
    /// </summary>
    private Vector3 count = new Vector3();
    private Vector3 distance = new Vector3();

    public override void Initialize()
    {
        base.Initialize();

        WindowName = "CreateObjectPatternTool";

        // The defaults are written without raising change events, so count and distance stay zero
        // until a parse runs.
        inputFieldCountX.SetTextWithoutNotify("1");
        inputFieldCountY.SetTextWithoutNotify("1");
        inputFieldCountZ.SetTextWithoutNotify("1");
        inputFieldDistanceX.SetTextWithoutNotify("1.0");
        inputFieldDistanceY.SetTextWithoutNotify("1.0");
        inputFieldDistanceZ.SetTextWithoutNotify("1.0");

        inputFieldCountX.onEndEdit.AddListener(delegate (string value)
        {
            SetCount();
        });    
        inputFieldCountY.onEndEdit.AddListener(delegate (string value)
        {
            SetCount();
        });
        inputFieldCountZ.onEndEdit.AddListener(delegate (string value)
        {
            SetCount();
        });
       
        inputFieldDistanceX.onEndEdit.AddListener(delegate (string value)
        {
            SetDistance();
        });
        inputFieldDistanceY.onEndEdit.AddListener(delegate (string value)
        {
            SetDistance();
        });
        inputFieldDistanceZ.onEndEdit.AddListener(delegate (string value)
        {
            SetDistance();
        });
       
        buttonCreateObjectPattern.onClick.AddListener(delegate () 
        {
            SetCount();
            SetDistance();
            // The selected object is looked up when the button is clicked, not when the pop-up
            // opens.
            ManagerCommands.AddCommand<ManagerCommands.CreateObjectPattern>(new ManagerCommands.CreateObjectPattern(ManagerObjects.GetDataObjectSelected().Id, count, distance));
        });
    }
    void SetCount()
    {
        // Parsing uses the current culture. Zero and negative counts are accepted. Text such as ""
        // or "abc" fails: the field is reset to "1" while count keeps its previous component,
        // which is still zero if nothing parsed before.
        if(int.TryParse(inputFieldCountX.text, out int countX))
        {
            count = new Vector3(countX, count.y, count.z);
        }
        else
        {
            inputFieldCountX.SetTextWithoutNotify("1");
        }

        if(int.TryParse(inputFieldCountY.text, out int countY))
        {
            count = new Vector3(count.x, countY, count.z);
        }
        else
        {
            inputFieldCountY.SetTextWithoutNotify("1");
        }

        if (int.TryParse(inputFieldCountZ.text, out int countZ))
        {
            count = new Vector3(count.x, count.y, countZ);
        }
        else
        {
            inputFieldCountZ.SetTextWithoutNotify("1");
        }     
    }

    void SetDistance()
    {
        // Commas become dots before an invariant-culture parse, so "1,5" and "1.5" both give 1.5.
        // "1,000.5" turns into "1.000.5" and fails. On failure the field shows "1" and the
        // previous distance component is kept.
        if(float.TryParse(inputFieldDistanceX.text.Replace(",", "."), NumberStyles.Float, CultureInfo.InvariantCulture, out float distanceX))
        {
            distance = new Vector3(distanceX, distance.y, distance.z);
        }
        else
        {
            inputFieldDistanceX.SetTextWithoutNotify("1");
        }

        if(float.TryParse(inputFieldDistanceY.text.Replace(",", "."), NumberStyles.Float, CultureInfo.InvariantCulture, out float distanceY))
        {
            distance = new Vector3(distance.x, distanceY, distance.z);
        }
        else
        {
            inputFieldDistanceY.SetTextWithoutNotify("1");
        }

        if (float.TryParse(inputFieldDistanceZ.text.Replace(",", "."), NumberStyles.Float, CultureInfo.InvariantCulture, out float distanceZ))
        {
            distance = new Vector3(distance.x, distance.y, distanceZ);
        }
        else
        {
            inputFieldDistanceZ.SetTextWithoutNotify("1");
        }
    }
    public override void Close()
    {
        base.Close();
    }

}

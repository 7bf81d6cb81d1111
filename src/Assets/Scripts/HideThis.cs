using UnityEngine;
using UnityEngine.UI;

public class HideThis : MonoBehaviour
{

    public Button closebtn;

    // Start is called before the first frame update
    void Start()
    {
        //Triggerd when the button is pressed
        closebtn.onClick.AddListener(() => {

            //Will just set the canvas to desabled when the over/x button is pressed
            gameObject.SetActive(false);
        });
    }




    // Update is called once per frame
    void Update()
    {
        
    }
}

// Stand-in for the uDialog asset's dialog window component (UI.Dialogs.uDialog); the project only holds references to it.
using UnityEngine;

namespace UI.Dialogs
{
    public class uDialog : MonoBehaviour
    {
    }
}

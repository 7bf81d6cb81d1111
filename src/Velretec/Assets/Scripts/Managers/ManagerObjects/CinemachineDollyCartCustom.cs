// The cart of a dolly: runs along its Cinemachine path by m_Speed each second, m_Position in normalized path units (0 start, 1 end), round and round on a looped path, held at the ends otherwise; Bank turns it with the path.
using Cinemachine;
using UnityEngine;

public class CinemachineDollyCartCustom : MonoBehaviour
{
    public CinemachinePathBase m_Path;
    public float m_Position;
    public float m_Speed;
    public bool Bank = true;

    private void Start()
    {
        // The path of the same dolly, as the prefab wires it in the editor
        for (Transform parent = transform; m_Path == null && parent != null; parent = parent.parent)
        {
            m_Path = parent.GetComponentInChildren<CinemachinePathBase>();
        }
    }

    private void Update()
    {
        if (m_Path == null) return;

        m_Position = m_Path.StandardizeUnit(m_Position + m_Speed * Time.deltaTime, CinemachinePathBase.PositionUnits.Normalized);

        transform.position = m_Path.EvaluatePositionAtUnit(m_Position, CinemachinePathBase.PositionUnits.Normalized);
        if (Bank)
        {
            transform.rotation = m_Path.EvaluateOrientationAtUnit(m_Position, CinemachinePathBase.PositionUnits.Normalized);
        }
    }
}

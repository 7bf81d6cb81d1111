// Stand-in for Cinemachine's CinemachineSmoothPath: a smooth (Catmull-Rom) curve through way-points, each with a roll.
using System;
using UnityEngine;

namespace Cinemachine
{
    public class CinemachineSmoothPath : CinemachinePathBase
    {
        [Serializable]
        public struct Waypoint
        {
            public Vector3 position;
            public float roll;
        }

        public bool m_Looped;
        public Waypoint[] m_Waypoints = new Waypoint[0];

        public override float MinPos { get { return 0f; } }
        public override float MaxPos { get { return m_Waypoints.Length == 0 ? 0f : (m_Looped ? m_Waypoints.Length : m_Waypoints.Length - 1); } }
        public override bool Looped { get { return m_Looped; } }

        public override Vector3 EvaluatePosition(float pos)
        {
            if (m_Waypoints.Length == 0) return transform.position;
            Segment(pos, out int i, out float t);
            Vector3 p0 = Point(i - 1), p1 = Point(i), p2 = Point(i + 1), p3 = Point(i + 2);
            // This is Catmull-Rom with the end points repeated, or wrapped when looped;
            // Cinemachine's smooth path joins the way-points with Bezier segments whose control
            // points it solves for smoothness, so points between way-points differ from
            // Cinemachine's.
            Vector3 local = 0.5f * (2f * p1 + (p2 - p0) * t + (2f * p0 - 5f * p1 + 4f * p2 - p3) * (t * t) + (3f * p1 - p0 - 3f * p2 + p3) * (t * t * t));
            return transform.TransformPoint(local);
        }

        public override Vector3 EvaluateTangent(float pos)
        {
            if (m_Waypoints.Length < 2) return transform.rotation * Vector3.forward;
            Segment(pos, out int i, out float t);
            Vector3 p0 = Point(i - 1), p1 = Point(i), p2 = Point(i + 1), p3 = Point(i + 2);
            Vector3 local = 0.5f * ((p2 - p0) + (2f * p0 - 5f * p1 + 4f * p2 - p3) * (2f * t) + (3f * p1 - p0 - 3f * p2 + p3) * (3f * t * t));
            return transform.rotation * local;
        }

        // Faces along the path, the world up kept, then turned by the way-points' roll.
        public override Quaternion EvaluateOrientation(float pos)
        {
            Vector3 forward = EvaluateTangent(pos);
            if (forward.sqrMagnitude < 1e-8f) return transform.rotation;
            float roll = 0f;
            if (m_Waypoints.Length > 0)
            {
                Segment(pos, out int i, out float t);
                roll = Mathf.Lerp(m_Waypoints[Index(i)].roll, m_Waypoints[Index(i + 1)].roll, t);
            }
            return Quaternion.LookRotation(forward, transform.up) * Quaternion.AngleAxis(roll, Vector3.forward);
        }

        void Segment(float pos, out int index, out float t)
        {
            pos = StandardizePos(pos);
            index = Mathf.FloorToInt(pos);
            if (!m_Looped && index >= m_Waypoints.Length - 1)
                index = Mathf.Max(0, m_Waypoints.Length - 2);
            t = Mathf.Clamp01(pos - index);
        }

        int Index(int i)
        {
            int n = m_Waypoints.Length;
            return m_Looped ? ((i % n) + n) % n : Mathf.Clamp(i, 0, n - 1);
        }

        Vector3 Point(int i) { return m_Waypoints[Index(i)].position; }
    }
}

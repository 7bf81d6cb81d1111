// Stand-in for Cinemachine's CinemachinePathBase (Cinemachine 2): a path evaluated by position in path units,
// distance or normalised distance, with a distance table sampled m_Resolution times per path unit.
using UnityEngine;

namespace Cinemachine
{
    /// <summary>
    /// Keeps no distance cache, unlike Cinemachine's class, so InvalidateDistanceCache and
    /// DistanceCacheIsValid are absent. PathLength, and any position given in units other than
    /// PathUnits, rebuilds the table through about (MaxPos − MinPos) × m_Resolution
    /// EvaluatePosition calls on each use.
    /// </summary>
    public abstract class CinemachinePathBase : MonoBehaviour
    {
        public enum PositionUnits { PathUnits, Distance, Normalized }

        public int m_Resolution = 20;

        public abstract float MinPos { get; }
        public abstract float MaxPos { get; }
        public abstract bool Looped { get; }
        public abstract Vector3 EvaluatePosition(float pos);
        public abstract Vector3 EvaluateTangent(float pos);
        public abstract Quaternion EvaluateOrientation(float pos);

        public virtual float StandardizePos(float pos)
        {
            if (Looped && MaxPos > MinPos) return Wrap(pos - MinPos, MaxPos - MinPos) + MinPos;
            return Mathf.Clamp(pos, MinPos, MaxPos);
        }

        public float StandardizeUnit(float pos, PositionUnits units)
        {
            if (units == PositionUnits.PathUnits) return StandardizePos(pos);
            float end = units == PositionUnits.Distance ? PathLength : 1f;
            if (end <= 0f) return 0f;
            return Looped ? Wrap(pos, end) : Mathf.Clamp(pos, 0f, end);
        }

        public float PathLength
        {
            get
            {
                var distances = DistanceTable();
                return distances[distances.Length - 1];
            }
        }

        public float ToNativePathUnits(float pos, PositionUnits units)
        {
            if (units == PositionUnits.PathUnits) return pos;
            var distances = DistanceTable();
            float length = distances[distances.Length - 1];
            if (length <= 0f) return MinPos;
            float distance = StandardizeUnit(pos, units) * (units == PositionUnits.Normalized ? length : 1f);
            int i = 1;
            while (i < distances.Length - 1 && distances[i] < distance) i++;
            float span = distances[i] - distances[i - 1];
            float t = span > 0f ? (distance - distances[i - 1]) / span : 0f;
            return MinPos + (i - 1 + t) / StepsPerUnit;
        }

        public Vector3 EvaluatePositionAtUnit(float pos, PositionUnits units) { return EvaluatePosition(ToNativePathUnits(pos, units)); }
        public Quaternion EvaluateOrientationAtUnit(float pos, PositionUnits units) { return EvaluateOrientation(ToNativePathUnits(pos, units)); }

        int StepsPerUnit { get { return Mathf.Max(1, m_Resolution); } }

        // Distance from the start at each sample; the path may change at any time, so it is measured on each use.
        float[] DistanceTable()
        {
            int count = Mathf.Max(1, Mathf.CeilToInt((MaxPos - MinPos) * StepsPerUnit));
            var distances = new float[count + 1];
            Vector3 previous = EvaluatePosition(MinPos);
            for (int i = 1; i <= count; i++)
            {
                Vector3 point = EvaluatePosition(Mathf.Min(MinPos + (float)i / StepsPerUnit, MaxPos));
                distances[i] = distances[i - 1] + Vector3.Distance(previous, point);
                previous = point;
            }
            return distances;
        }

        static float Wrap(float value, float length)
        {
            value %= length;
            return value < 0f ? value + length : value;
        }
    }
}

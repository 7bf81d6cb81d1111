/*
 * Mesh data for a built-in primitive shape, identified by PrimitiveType. It adds a castShadows
 * setting that DataObjectMesh.SetObjectSetting applies to the renderer.
 */
using System.Xml.Serialization;

namespace TalteTix
{
    public class DataObjectMeshPrimitive : DataObjectMesh
    {
        public enum PrimitiveTypes
        {
            Plane,
            Quad,
            Cube,
            Sphere,
            Capsule,
            Cylinder
        }
        public PrimitiveTypes PrimitiveType { get; set; }

        public DataObjectMeshPrimitive() : base()
        {

        }

        public DataObjectMeshPrimitive(PrimitiveTypes primitiveType) : base()
        {
            PrimitiveType = primitiveType;
        }

        #region Data Object Mesh

        public override void Initialize()
        {
            base.Initialize();

            Settings.Add(new DataParameterBoolean("Cast shadows", "castShadows", true, true));
        }

        public override DataItem Clone()
        {
            var dataObjectMesh = base.Clone() as DataObjectMeshPrimitive;

            // Set on the clone after the base copy; the parameterless constructor leaves the type
            // at Plane, the first enum value.
            dataObjectMesh.PrimitiveType = PrimitiveType;

            return dataObjectMesh;
        }
        #endregion Data Object Mesh
    }
}

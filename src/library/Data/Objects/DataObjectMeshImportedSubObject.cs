/*
 * Describes one child object inside an imported mesh. It is linked by the imported mesh's id and
 * by a path to the child GameObject. The constructor flags it as imported, Initialize adds a
 * cast-shadows setting, and Clone copies both link fields onto the base clone.
 */
using System;
using UnityEngine;

namespace TalteTix
{
	/// <summary>
	/// Data représentant un sous-objet (child GameObject) d'un mesh importé.
	/// </summary>
	[Serializable]
	public class DataObjectMeshImportedSubObject: DataObjectMesh
	{
		//Properties
		public Guid ImportedMeshId { get; set; }
		public string GameObjectPath { get; set; }

		//Custom Methods
		public DataObjectMeshImportedSubObject() : base()
		{
			Imported = true;
		}

		public override void Initialize() {
            base.Initialize();
			Settings.Add(new DataParameterBoolean("Cast shadows", "castShadows", true, true));
        }
		
		//Overrides
		public override DataItem Clone() {
			DataObjectMeshImportedSubObject clone = base.Clone() as DataObjectMeshImportedSubObject;
            clone.ImportedMeshId = ImportedMeshId;
			clone.GameObjectPath = GameObjectPath;
            return clone;
		}
	}
}

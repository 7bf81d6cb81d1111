using System;
using UnityEngine;

namespace TalteTix
{
	/// <summary>
	/// Data représentant un mesh importé (modèle 3D référencé par son nom de fichier).
	/// </summary>
	[Serializable]
	public class DataObjectMeshImported: DataObjectMesh
	{
		public string FileName { get; set; }
		
		//Custom methods
		public DataObjectMeshImported() {}
		
		public DataObjectMeshImported(string fileName) {
			FileName = fileName;
		}
		
		public override void Initialize() {
            base.Initialize();
			Settings.Add(new DataParameterBoolean("Cast shadows", "castShadows", true, true));
        }
		
		//Overrides
		public override DataItem Clone() {
			DataObjectMeshImported clone = base.Clone() as DataObjectMeshImported;
            clone.FileName = FileName;
            return clone;
		}
	}
}

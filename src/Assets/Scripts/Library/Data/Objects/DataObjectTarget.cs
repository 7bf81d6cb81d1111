using System;
using UnityEngine;

namespace TalteTix
{
	/// <summary>
	/// Data représentant une cible (target) 3D de type direction ou focus.
	/// </summary>
	[Serializable]
	public class DataObjectTarget : DataObject
    {
        //Properties
        private TargetTypes targetType;
        public TargetTypes TargetType {
			get {
			    return targetType;
		    }
            set {
			    targetType = value;
			    TargetTypeChanged?.Invoke(this, null);
		    }
	    }
		
		public event EventHandler TargetTypeChanged;
		
		public enum TargetTypes 
		{
            Direction,
            Focus
		};
		
		public DataObjectTarget() : base() {
		    IsOrientable = false;
		    IsScalable = false;
		}

        /// <summary>
		/// Clone données.
		/// </summary>
        public override DataItem Clone() {
		    DataObjectTarget clone = base.Clone() as DataObjectTarget;
            clone.TargetType = TargetType;
            return clone;
	    }
	}
}

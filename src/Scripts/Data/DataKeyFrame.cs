// One key frame of an animated property: its time, the value the property takes there, how the motion accelerates out of and into it, and what the animation does on reaching it.
using System;
using System.Collections.Generic;

namespace TalteTix
{
	public class DataKeyFrame : DataItem
	{
		public enum AccelerationModes
		{
			Linear,
			Ease
		}

		public enum Actions
		{
			None,
			Stop
		}

		public DataParameter Value { get; set; }

		#region Constructors

		public DataKeyFrame()
		{
		}

		public override void Initialize()
		{
			base.Initialize();

			Settings.Add(new DataParameterFloat("Time", "time", 0f, float.MaxValue, 0f, false));
			Settings.Add(new DataParameterList("Acceleration in", "accelerationIn", new List<string>(Enum.GetNames(typeof(AccelerationModes))), (int)AccelerationModes.Linear));
			Settings.Add(new DataParameterList("Acceleration out", "accelerationOut", new List<string>(Enum.GetNames(typeof(AccelerationModes))), (int)AccelerationModes.Linear));
			Settings.Add(new DataParameterList("Action", "action", new List<string>(Enum.GetNames(typeof(Actions))), (int)Actions.None));
		}

		// The copy stands for the same key frame: undoing a change finds it again by its id
		public override DataItem Clone()
		{
			DataKeyFrame clone = base.Clone() as DataKeyFrame;

			clone.Id = Id;
			clone.Value = Value?.Clone();

			return clone;
		}

		#endregion Constructors

		#region Get & Set

		public float GetTime()
		{
			return GetSettingTime().Value;
		}

		public DataParameterFloat GetSettingTime()
		{
			return GetSetting("time") as DataParameterFloat;
		}

		public AccelerationModes GetAccelerationIn()
		{
			return (AccelerationModes)(GetSetting("accelerationIn") as DataParameterList).Value;
		}

		public AccelerationModes GetAccelerationOut()
		{
			return (AccelerationModes)(GetSetting("accelerationOut") as DataParameterList).Value;
		}

		public Actions GetAction()
		{
			return (Actions)(GetSetting("action") as DataParameterList).Value;
		}

		// The key frame keeps its name and its place in time
		public void Reset()
		{
			foreach (DataParameter setting in Settings)
			{
				if (setting.Name != "time" && setting.Name != "name")
				{
					setting.Reset();
				}
			}
		}

		public void Restore(DataKeyFrame dataKeyFrame)
		{
			foreach (DataParameter setting in dataKeyFrame.Settings)
			{
				SetSetting(setting);
			}
		}

		#endregion Get & Set
	}
}

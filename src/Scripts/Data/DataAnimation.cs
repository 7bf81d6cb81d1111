// An animation of object properties by key frames, or an animation imported with a model; saved with the project.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using UnityEngine;

namespace TalteTix
{
	/// <summary>
	/// Holds an animation's settings and its animated properties, each with its own key frames.
	/// ImportedAnimation and AnimationPlayers exist only at runtime and are left out of the XML.
	/// </summary>
	public class DataAnimation : DataItem
	{
		public enum PlayModes
		{
			Once,
			OnceReverse,
			Loop,
			LoopReverse,
			PingPong
		}

		public enum AnimationModes
		{
			Absolute,
			Relative
		}

		/// <summary>
		/// Raised when a property is added or the whole list is replaced. The sender is the new
		/// property or this animation.
		/// </summary>
		public event EventHandler AnimatedPropertiesChanged;

		public List<AnimatedProperty> AnimatedProperties { get; set; }

		public bool Imported { get; set; }
		public string SourceName { get; set; }

		[XmlIgnore]
		public Animation ImportedAnimation { get; set; }

		[XmlIgnore]
		public List<AnimationPlayer> AnimationPlayers { get; set; }

		[XmlIgnore]
		public bool ShowContent { get; set; }

		[XmlIgnore]
		public bool ShowKeyFrames { get; set; }

		#region Constructors

		public DataAnimation()
		{
			AnimatedProperties = new List<AnimatedProperty>();
			AnimationPlayers = new List<AnimationPlayer>();
		}

		public override void Initialize()
		{
			base.Initialize();

			// Duration runs from 0.1 to 3600, with 10 as the default. The list settings store an
			// index into the enum names in enum order, which GetAnimationMode casts back.
			Settings.Add(new DataParameterFloat("Duration", "duration", 0.1f, 3600f, 10f, false));
			Settings.Add(new DataParameterList("Play mode", "playMode", new List<string>(Enum.GetNames(typeof(PlayModes))), (int)PlayModes.Once));
			Settings.Add(new DataParameterList("Animation mode", "animationMode", new List<string>(Enum.GetNames(typeof(AnimationModes))), (int)AnimationModes.Absolute));
			Settings.Add(new DataParameterBoolean("Auto start", "autoStart", false, true));
		}

		public override DataItem Clone()
		{
			DataAnimation clone = base.Clone() as DataAnimation;

			clone.Imported = Imported;
			clone.SourceName = SourceName;
			// The imported clip is shared, not copied, while each animated property is cloned with
			// its key frames.
			clone.ImportedAnimation = ImportedAnimation;
			foreach (AnimatedProperty animatedProperty in AnimatedProperties)
			{
				clone.AnimatedProperties.Add(animatedProperty.Clone());
			}

			return clone;
		}

		#endregion Constructors

		#region Get & Set

		public float GetDuration()
		{
			return GetSettingDuration().Value;
		}

		public DataParameterFloat GetSettingDuration()
		{
			return GetSetting("duration") as DataParameterFloat;
		}

		// An imported animation offers fewer play modes: the mode is read by its name
		public PlayModes GetPlayMode()
		{
			DataParameterList settingPlayMode = GetSettingPlayMode();
			// For example, a list holding only Once and Loop with value 1 gives the name Loop,
			// which is PlayModes.Loop (2). A plain cast would give OnceReverse.
			return (PlayModes)Enum.Parse(typeof(PlayModes), settingPlayMode.Values[settingPlayMode.Value]);
		}

		public DataParameterList GetSettingPlayMode()
		{
			return GetSetting("playMode") as DataParameterList;
		}

		public AnimationModes GetAnimationMode()
		{
			// Cast straight from the index, which matches the enum only while the list keeps the
			// enum's full order.
			return (AnimationModes)GetSettingAnimationMode().Value;
		}

		public DataParameterList GetSettingAnimationMode()
		{
			return GetSetting("animationMode") as DataParameterList;
		}

		public bool GetAutoStart()
		{
			return (GetSetting("autoStart") as DataParameterBoolean).Value;
		}

		public AnimationPlayer GetAnimationPlayer(Guid dataObjectId)
		{
			// Returns null when no player exists for that object.
			return AnimationPlayers.Find(animationPlayer => animationPlayer.DataObjectId == dataObjectId);
		}

		#endregion Get & Set

		#region Animated properties

		public AnimatedProperty GetAnimatedProperty(string propertyName)
		{
			// If two properties share a name, the one added first is returned; AddAnimatedProperty
			// does not check names.
			return AnimatedProperties.Find(animatedProperty => animatedProperty.Name == propertyName);
		}

		public AnimatedProperty AddAnimatedProperty(DataParameter property)
		{
			AnimatedProperty animatedProperty = new AnimatedProperty { Name = property.Name };
			AnimatedProperties.Add(animatedProperty);

			AnimatedPropertiesChanged?.Invoke(animatedProperty, null);

			return animatedProperty;
		}

		// The key frames of every animated property, in time order
		public List<DataKeyFrame> GetKeyFrames()
		{
			// OrderBy is stable, so key frames at equal times keep property order, then each
			// property's list order.
			return AnimatedProperties.SelectMany(animatedProperty => animatedProperty.KeyFrames).OrderBy(keyFrame => keyFrame.GetTime()).ToList();
		}

		public void Reset()
		{
			ResetSettings();
			// A new list replaces the old one, so code holding the old list keeps seeing the old
			// properties.
			AnimatedProperties = new List<AnimatedProperty>();

			AnimatedPropertiesChanged?.Invoke(this, null);
		}

		public void Restore(DataAnimation dataAnimation)
		{
			foreach (DataParameter setting in dataAnimation.Settings)
			{
				SetSetting(setting);
			}
			// Only the list is copied: the AnimatedProperty objects and their key frames are
			// shared with dataAnimation.
			AnimatedProperties = new List<AnimatedProperty>(dataAnimation.AnimatedProperties);

			AnimatedPropertiesChanged?.Invoke(this, null);
		}

		#endregion Animated properties

		#region Animated property

		/// <summary>
		/// Holds one property's key frames in insertion order; the time-based lookups sort them on
		/// each call.
		/// </summary>
		public class AnimatedProperty
		{
			public event EventHandler KeyFramesChanged;

			public string Name { get; set; }

			public List<DataKeyFrame> KeyFrames { get; set; }

			[XmlIgnore]
			public bool ShowSettings { get; set; }

			public AnimatedProperty()
			{
				KeyFrames = new List<DataKeyFrame>();
			}

			public AnimatedProperty Clone()
			{
				AnimatedProperty clone = new AnimatedProperty { Name = Name };
				foreach (DataKeyFrame keyFrame in KeyFrames)
				{
					clone.KeyFrames.Add(keyFrame.Clone() as DataKeyFrame);
				}
				return clone;
			}

			public DataKeyFrame AddKeyFrame(float time)
			{
				DataKeyFrame dataKeyFrame = new DataKeyFrame();
				// Initialize comes first because it creates the time setting that the next line
				// sets.
				dataKeyFrame.Initialize();
				dataKeyFrame.GetSettingTime().Value = time;

				AddKeyFrame(dataKeyFrame);

				return dataKeyFrame;
			}

			public void AddKeyFrame(DataKeyFrame dataKeyFrame)
			{
				KeyFrames.Add(dataKeyFrame);

				// The sender is the added key frame, while deletions and time changes send the
				// property instead.
				KeyFramesChanged?.Invoke(dataKeyFrame, null);
			}

			public void RestoreKeyFrame(DataKeyFrame dataKeyFrame)
			{
				// Same as AddKeyFrame: the restored key frame is appended and the event is raised.
				AddKeyFrame(dataKeyFrame);
			}

			public void DeleteKeyFrame(Guid keyFrameId)
			{
				// An unknown id removes nothing, yet KeyFramesChanged is still raised.
				KeyFrames.Remove(GetKeyFrame(keyFrameId));

				KeyFramesChanged?.Invoke(this, null);
			}

			public void SetKeyFrameTime(Guid keyFrameId, float time)
			{
				GetKeyFrame(keyFrameId).GetSettingTime().Value = time;

				KeyFramesChanged?.Invoke(this, null);
			}

			public DataKeyFrame GetKeyFrame(Guid keyFrameId)
			{
				return KeyFrames.Find(keyFrame => keyFrame.Id == keyFrameId);
			}

			// The key frame at exactly this time, if any
			public DataKeyFrame GetKeyFrame(float time)
			{
				// Uses exact float equality, so a time computed by arithmetic may miss a key frame
				// set to a nearby value.
				return KeyFrames.Find(keyFrame => keyFrame.GetTime() == time);
			}

			// Key frame times can be edited, so the order is taken from the times each time
			private List<DataKeyFrame> GetKeyFramesInTimeOrder()
			{
				return KeyFrames.OrderBy(keyFrame => keyFrame.GetTime()).ToList();
			}

			public int GetKeyFrameIndex(Guid keyFrameId)
			{
				return GetKeyFramesInTimeOrder().FindIndex(keyFrame => keyFrame.Id == keyFrameId);
			}

			public DataKeyFrame GetFirstKeyFrame()
			{
				return GetKeyFramesInTimeOrder().FirstOrDefault();
			}

			public DataKeyFrame GetLastKeyFrame()
			{
				return GetKeyFramesInTimeOrder().LastOrDefault();
			}

			// The first key frame after this time
			public DataKeyFrame GetNextKeyFrame(float time)
			{
				// Strictly later, so a key frame at exactly this time is skipped. Returns null if
				// there is none.
				return GetKeyFramesInTimeOrder().Find(keyFrame => keyFrame.GetTime() > time);
			}

			// The last key frame before this time
			public DataKeyFrame GetPreviousKeyFrame(float time)
			{
				// Strictly earlier; returns null if there is none.
				return GetKeyFramesInTimeOrder().FindLast(keyFrame => keyFrame.GetTime() < time);
			}

			public DataKeyFrame GetNextKeyFrame(Guid keyFrameId)
			{
				List<DataKeyFrame> keyFrames = GetKeyFramesInTimeOrder();
				int index = keyFrames.FindIndex(keyFrame => keyFrame.Id == keyFrameId);
				// Returns null for the last key frame or for an unknown id.
				return index >= 0 && index + 1 < keyFrames.Count ? keyFrames[index + 1] : null;
			}

			public DataKeyFrame GetPreviousKeyFrame(Guid keyFrameId)
			{
				List<DataKeyFrame> keyFrames = GetKeyFramesInTimeOrder();
				int index = keyFrames.FindIndex(keyFrame => keyFrame.Id == keyFrameId);
				// An index of 0 (the first key frame) or -1 (an unknown id) gives null.
				return index > 0 ? keyFrames[index - 1] : null;
			}
		}

		#endregion Animated property
	}
}

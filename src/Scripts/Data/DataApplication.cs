/*
 * Holds application-wide configuration. The serializable properties carry capacity limits, feature
 * switches, a project directory and a list of recent projects. Initialize builds a set of named,
 * editable settings grouped under keys. The constructor fills defaults and makes sure a folder
 * exists under the user's Documents folder, and Initialize must run before any accessor is used.
 * The accessors come in pairs: GetSettingX returns the parameter object for editing, and GetX
 * reads its current Value. Each pair finds its setting by the key string given in Initialize, so a
 * key changed in one place must be changed in the other.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

namespace TalteTix
{
	public class DataApplication : DataItem
	{
		/// <summary>
		/// Being static, this is shared by every instance and is left out of XML serialization of
		/// instances.
		/// </summary>
		public static string Version = "TalteTix 2025 - 2.0.2";

		public bool DemoMode;
		/// <summary>
		/// When read back with XmlSerializer, the parameterless constructor runs first, and any
		/// stored values then overwrite the defaults it sets.
		/// </summary>
		public int InputsLimit { get; set; }
		public int MediaPlayersLimit { get; set; }
		public int MixersLimit { get; set; }
		public int VirtualCamerasLimit { get; set; }
		public bool ImportEnable { get; set; }
		public bool AnimationEnable { get; set; }
		public bool NdiEnable { get; set; }
		public bool DeckLinkEnable { get; set; }
		public bool DmxEnable { get; set; }
		public bool TrackingEnable { get; set; }
		public Guid UILayoutId { get; set; }
		public string ProjectDirectory { get; set; }

		/// <summary>
		/// These attributes name the serialized XML: a RecentProjects wrapper element holding one
		/// ProjectInfos element per entry.
		/// </summary>
		[XmlArray("RecentProjects")]
		[XmlArrayItem("ProjectInfos")]
		public List<ProjectInfos> RecentProjects { get; set; }

		/// <summary>
		/// This is a value type, so the list holds copies: changing LastUsed on a fetched entry has
		/// no effect until the entry is written back to the list by index.
		/// </summary>
		public struct ProjectInfos
		{
			public string Path;
			public DateTime LastUsed;
		}

		/// <summary>
		/// These names become the option list of the "renderFramerate" setting in this order, and
		/// GetRenderFramerate casts the selected index straight back to this enum. Reordering or
		/// inserting members changes what stored indices mean.
		/// </summary>
		public enum FramerateMode
		{
			VideoStandard,
			MainDisplay,
			Max
		}

		/// <summary>
		/// Sets the capacity defaults (10 inputs, 10 media players, 4 mixers, 20 virtual cameras)
		/// and the default project directory, and touches the disk at construction time.
		/// </summary>
		public DataApplication()
		{
			InputsLimit = 10;
			MediaPlayersLimit = 10;
			MixersLimit = 4;
			VirtualCamerasLimit = 20;
			UILayoutId = Guid.Empty;

			RecentProjects = new List<ProjectInfos>();

			ProjectDirectory = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "TalteTix");
			// Only the parent application folder is created here. The "Start Project" subfolder
			// appended afterwards is not created by this constructor.
			if (!Directory.Exists(ProjectDirectory))
			{
				Directory.CreateDirectory(ProjectDirectory);
			}
			ProjectDirectory = Path.Combine(ProjectDirectory, "Start Project");
		}

		/// <summary>
		/// Registers every setting in display order. Each group parameter's key, such as
		/// "projects", is repeated as the last argument of the parameters that belong to it.
		/// base.Initialize runs first so that the inherited name setting exists before it is
		/// hidden.
		/// </summary>
		public override void Initialize()
		{
			base.Initialize();
			GetSettingName().ShowOnEditor = false;

			Settings.Add(new DataParameterGroup("Projects", "projects", ""));
			Settings.Add(new DataParameterBoolean("Auto load last project", "autoLoadLastProject", false, true, "projects"));
			Settings.Add(new DataParameterBoolean("Auto save when editor is enabled", "autoSave", false, true, "projects"));
			Settings.Add(new DataParameterInt("Auto save delay in minutes", "autoSaveDelay", 1, 60, 5, true, "projects"));

			Settings.Add(new DataParameterGroup("UI", "ui", ""));
			List<string> languageList = new List<string>();
			// With a single entry, index 0 is the only valid selection, and GetLanguage returns
			// "EN".
			languageList.Add("EN");
			Settings.Add(new DataParameterList("Language", "language", languageList, 0, "ui"));

			Settings.Add(new DataParameterGroup("Remote", "remote", ""));
			List<string> remoteInterfaceList = new List<string>();
			// The option list is created empty, so the default index 0 points at no entry until
			// interfaces are added to it.
			Settings.Add(new DataParameterList("Interface", "remoteInterface", remoteInterfaceList, 0, "remote"));
			Settings.Add(new DataParameterInt("Port", "remotePort", 0, 65535, 7000, false, true, "remote"));

			Settings.Add(new DataParameterGroup("Video settings", "videoSettings", ""));
			List<string> videoStandardList = VideoUtilities.VideoStandards.VideoStandardNameList;
			// GetVideoStandard indexes VideoStandardList with this setting's Value, so
			// VideoStandardNameList and VideoStandardList must share their order. The default is
			// whatever index Video1080p25 has.
			Settings.Add(new DataParameterList("Video Standard", "videoStandard", videoStandardList, VideoUtilities.VideoStandards.GetVideoStandardIndex(VideoUtilities.VideoStandards.Video1080p25), "videoSettings"));
			List<string> renderFramerate = new List<string>(Enum.GetNames(typeof(FramerateMode)));
			Settings.Add(new DataParameterList("Render framerate", "renderFramerate", renderFramerate, 0, "videoSettings"));

			Settings.Add(new DataParameterGroup("Art-Net", "artNet", ""));
			List<string> artNetInterfaceList = new List<string>();
			Settings.Add(new DataParameterList("Interface", "artNetInterface", artNetInterfaceList, 0, "artNet"));
			Settings.Add(new DataParameterString("Mask", "artNetMask", "255.255.255.255", true, "artNet"));
			// The bounds 0 to 127 and 0 to 15 match the 7-bit Net and 4-bit Sub-Net fields of an
			// Art-Net port address.
			Settings.Add(new DataParameterInt("Net", "artNetNet", 0, 127, 0, false, true, "artNet"));
			Settings.Add(new DataParameterInt("Subnet", "artNetSubnet", 0, 15, 0, false, true, "artNet"));

			List<string> midiInputInterfaceList = new List<string>();
			Settings.Add(new DataParameterList("Interface", "midiInterface", midiInputInterfaceList, 0, false, "midi", ""));

			Settings.Add(new DataParameterGroup("License", "license", ""));
			Settings.Add(new DataParameterString("Serial number", "serialNumber", "-", true, "license"));
			Settings.Add(new DataParameterString("Activation key", "activationKey", "-", true, "license"));
		}

		/// <summary>
		/// The setting's Value is the selected position in its Values list. With the single "EN"
		/// entry, Value 0 yields "EN".
		/// </summary>
		public string GetLanguage()
		{
			return GetSettingLanguage().Values[GetSettingLanguage().Value];
		}

		public DataParameterList GetSettingLanguage()
		{
			return GetSetting("language") as DataParameterList;
		}

		/// <summary>
		/// Returns only the selected position. The matching interface name is in the option list of
		/// GetSettingRemoteInterface.
		/// </summary>
		public int GetRemoteInterfaceIndex()
		{
			return GetSettingRemoteInterface().Value;
		}

		public DataParameterList GetSettingRemoteInterface()
		{
			return GetSetting("remoteInterface") as DataParameterList;
		}

		public int GetRemotePort()
		{
			return GetSettingRemotePort().Value;
		}

		public DataParameterInt GetSettingRemotePort()
		{
			return GetSetting("remotePort") as DataParameterInt;
		}

		public VideoUtilities.VideoStandards.VideoStandard GetVideoStandard()
		{
			// Looks the setting up by key directly rather than through GetSettingVideoStandard,
			// and both use "videoStandard". Example: the default index from Video1080p25 maps back
			// to Video1080p25 as long as the two lists share their order.
			return VideoUtilities.VideoStandards.VideoStandardList[(GetSetting("videoStandard") as DataParameterList).Value];
		}

		public DataParameterList GetSettingVideoStandard()
		{
			return GetSetting("videoStandard") as DataParameterList;
		}

		public FramerateMode GetRenderFramerate()
		{
			// Direct cast: 0 gives VideoStandard, 1 gives MainDisplay and 2 gives Max. An index
			// past the enum still casts without error and yields an unnamed value.
			return (FramerateMode)(GetSetting("renderFramerate") as DataParameterList).Value;
		}

		public DataParameterList GetSettingRenderFramerate()
		{
			return GetSetting("renderFramerate") as DataParameterList;
		}

		public string GetSerialNumber()
		{
			return (GetSetting("serialNumber") as DataParameterString).Value;
		}

		public DataParameterString GetSettingSerialNumber()
		{
			return GetSetting("serialNumber") as DataParameterString;
		}

		public string GetActivationKey()
		{
			return (GetSetting("activationKey") as DataParameterString).Value;
		}

		public DataParameterString GetSettingActivationKey()
		{
			return GetSetting("activationKey") as DataParameterString;
		}

		public int GetArtNetInterfaceIndex()
		{
			return GetSettingArtNetInterface().Value;
		}

		public DataParameterList GetSettingArtNetInterface()
		{
			return GetSetting("artNetInterface") as DataParameterList;
		}

		public string GetArtNetMask()
		{
			return GetSettingArtNetMask().Value;
		}

		public DataParameterString GetSettingArtNetMask()
		{
			return GetSetting("artNetMask") as DataParameterString;
		}

		public int GetMidiInterfaceIndex()
		{
			return GetSettingMidiInterface().Value;
		}

		public DataParameterList GetSettingMidiInterface()
		{
			return GetSetting("midiInterface") as DataParameterList;
		}

		public bool GetAutoLoadLastProject()
		{
			return GetSettingAutoLoadLastProject().Value;
		}

		public DataParameterBoolean GetSettingAutoLoadLastProject()
		{
			return GetSetting("autoLoadLastProject") as DataParameterBoolean;
		}

		public bool GetAutoSave()
		{
			return GetSettingAutoSave().Value;
		}

		public DataParameterBoolean GetSettingAutoSave()
		{
			return GetSetting("autoSave") as DataParameterBoolean;
		}

		public int GetAutoSaveDelay()
		{
			return GetSettingAutoSaveDelay().Value;
		}

		public DataParameterInt GetSettingAutoSaveDelay()
		{
			return GetSetting("autoSaveDelay") as DataParameterInt;
		}
	}
}

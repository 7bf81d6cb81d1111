// Table of the broadcast video standards (SD, HD, UHD) that the application renders, inputs and outputs in.
using System.Collections.Generic;

namespace VideoUtilities
{
	public static class VideoStandards
	{
		public class VideoStandard
		{
			public string Name { get; private set; }
			public int Width { get; private set; }
			public int Height { get; private set; }
			// Frames per second (an interlaced frame carries two fields)
			public float Framerate { get; private set; }
			public bool Interlaced { get; private set; }

			public VideoStandard(string name, int width, int height, float framerate, bool interlaced)
			{
				Name = name;
				Width = width;
				Height = height;
				Framerate = framerate;
				Interlaced = interlaced;
			}
		}

		public static readonly VideoStandard Video1080p25 = new VideoStandard("1080p25", 1920, 1080, 25, false);

		public static List<VideoStandard> VideoStandardList { get; } = new List<VideoStandard>()
		{
			new VideoStandard("NTSC", 720, 486, 30000f / 1001f, true),
			new VideoStandard("PAL", 720, 576, 25, true),
			new VideoStandard("720p50", 1280, 720, 50, false),
			new VideoStandard("720p59.94", 1280, 720, 60000f / 1001f, false),
			new VideoStandard("720p60", 1280, 720, 60, false),
			new VideoStandard("1080i50", 1920, 1080, 25, true),
			new VideoStandard("1080i59.94", 1920, 1080, 30000f / 1001f, true),
			new VideoStandard("1080i60", 1920, 1080, 30, true),
			new VideoStandard("1080p23.98", 1920, 1080, 24000f / 1001f, false),
			new VideoStandard("1080p24", 1920, 1080, 24, false),
			Video1080p25,
			new VideoStandard("1080p29.97", 1920, 1080, 30000f / 1001f, false),
			new VideoStandard("1080p30", 1920, 1080, 30, false),
			new VideoStandard("1080p50", 1920, 1080, 50, false),
			new VideoStandard("1080p59.94", 1920, 1080, 60000f / 1001f, false),
			new VideoStandard("1080p60", 1920, 1080, 60, false),
			new VideoStandard("2160p23.98", 3840, 2160, 24000f / 1001f, false),
			new VideoStandard("2160p24", 3840, 2160, 24, false),
			new VideoStandard("2160p25", 3840, 2160, 25, false),
			new VideoStandard("2160p29.97", 3840, 2160, 30000f / 1001f, false),
			new VideoStandard("2160p30", 3840, 2160, 30, false),
			new VideoStandard("2160p50", 3840, 2160, 50, false),
			new VideoStandard("2160p59.94", 3840, 2160, 60000f / 1001f, false),
			new VideoStandard("2160p60", 3840, 2160, 60, false)
		};

		// A new list on each call: the caller owns it (a setting keeps it as its values)
		public static List<string> VideoStandardNameList
		{
			get
			{
				return VideoStandardList.ConvertAll(videoStandard => videoStandard.Name);
			}
		}

		public static int GetVideoStandardIndex(VideoStandard videoStandard)
		{
			return VideoStandardList.IndexOf(videoStandard);
		}
	}
}

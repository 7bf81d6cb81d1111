using UnityEngine;

public class Procam : LightFixture
{
    // Based on RGBW strip (is just empty in the end)
    public static string VendorName = "Generic";
    public static string DeviceName = "RGBwProcam";

	/// <summary>
	/// Four labels cover channels 1 to 4. SetValues reads all eight lights starting at channel 1
	/// and the master dimmer from channel 4.
	/// </summary>
	public static string[] ChannelLabels = new string[] {"Ch 1 - Group A - R", "Ch 2 - Group A - G", "Ch 3 - Group A - B", 
		"Ch 4 - Dimmer"
	};

    public static bool AttachPanEnable = false;
    public static bool AttachTiltEnable = true;
	
	public override string GetVendorName()
	{
		return VendorName;
	}
	
	public override string GetDeviceName()
	{
		return DeviceName;
	}
	
	public override string[] GetChannelLabels()
	{
		return ChannelLabels;
	}
	
	public override void Initialize()
	{
		base.Initialize();	

		Initialized = true;
	}
	
	// This method is called in Update() method when values changed only
	public override void SetValues()
	{	
		// Channel 1,2,3,4 - light 1 (R,G,B,W)
		SetRGBWColor(0, 1);

		// Channel 1,2,3,4 - light 2 (R,G,B,W)
		SetRGBWColor(1, 1);

		// Channel 1,2,3,4 - light 3 (R,G,B,W)
		SetRGBWColor(2, 1);

		// Channel 1,2,3,4 - light 4 (R,G,B,W)
		SetRGBWColor(3, 1);

		// Channel 1,2,3,4 - light 5 (R,G,B,W)
		SetRGBWColor(4, 1);

		// Channel 1,2,3,4 - light 6 (R,G,B,W)
		SetRGBWColor(5, 1);

		// Channel 1,2,3,4 - light 7 (R,G,B,W)
		SetRGBWColor(6, 1);

		// Channel 1,2,3,4 - light 8 (R,G,B,W)
		SetRGBWColor(7, 1);

		// Channel 4 - Master dimmer 
		SetMasterDimmer(4);
	}
	
	// This method is called every Update()
	public override void UpdateFixture()
	{
		// This fixture has no pan or tilt channels, so only the lights are refreshed each frame.
		UpdateLights();
	}
}

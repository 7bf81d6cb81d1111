using UnityEngine;

public class RGBWash : LightFixture
{
    public static string VendorName = "Generic";
    public static string DeviceName = "RGBWashFloor";

    public static string[] ChannelLabels = new string[] { "Ch 1 - R", "Ch 2 - G", "Ch 3 - B", "Ch 4 - Dimmer" };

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
		// This is set before base.Initialize() so the base setup already sees it. SetValues then
		// drives the dimmer from channel 4.
		DimmersEnable = true;

		base.Initialize();

		Initialized = true;
	}
	
	// This method is called in Update() method when values changed only
	public override void SetValues()
	{
		// Channel 1 - Red, Channel 2 - Green and Channel 3 - Blue (R-G-B)
		SetRGBColor(0, 1);

		// Channel 4
		SetDimmer(0, 4);
	}
	
	// This method is called every Update()
	public override void UpdateFixture()
	{
		UpdateLights();
	}
}

using UnityEngine;

public class RGBSpot : LightFixture
{
    public static string VendorName = "Generic";
    public static string DeviceName = "RGBSpot";

    /// <summary>
    /// RGB starts at channel 1 and the master dimmer is on channel 4. There are no pan or tilt
    /// channels.
    /// </summary>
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
		base.Initialize();

		// These are set after base.Initialize(), so they hold over whatever the base setup left in
		// the cone limits.
		OuterAngleMin = 30.0f;
		OuterAngleMax = 80.0f;

		Initialized = true;
	}
	
	// This method is called in Update() method when values changed only
	public override void SetValues()
	{
		// Channel 1 - Red, Channel 2 - Green and Channel 3 - Blue (R-G-B)
		SetRGBColor(0, 1);

		// Channel 4
		SetMasterDimmer(4);
	}
	
	// This method is called every Update()
	public override void UpdateFixture()
	{
		UpdateLights();
	}
}

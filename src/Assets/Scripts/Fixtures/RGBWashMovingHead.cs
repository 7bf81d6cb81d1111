using UnityEngine;

public class RGBWashMovingHead : LightFixture
{
	// VendorName and DeviceName are accessed from DMXFixtures class!
    public static string VendorName = "Generic";
    public static string DeviceName = "WashMovingHead";

    public static string[] ChannelLabels = new string[] {"Ch 1 - R", "Ch 2 - G", "Ch 3 - B", "Ch 4 - Dimmer", "Ch 5 - Pan", "Ch 6 - Tilt"};

    // since wash comes with moving head, then it does not make any sense not to move it
    public static bool AttachPanEnable = false;
    public static bool AttachTiltEnable = false;
		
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
		// This is set before base.Initialize() so the base setup already sees it. Unlike
		// RGBSpotMovingHead, PanAngle and TiltAngle are not set here.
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

		// Channel 5 - Pan 
		SetPan(5);
		
		// Channel 6 - Tilt
		SetTilt(6);
	}

	// This method is called every Update()
	public override void UpdateFixture()
	{
		// Pan and tilt follow channels 5 and 6, so they are refreshed every frame after the
		// lights.
		UpdateLights();
		UpdatePan();
		UpdateTilt();
	}
}

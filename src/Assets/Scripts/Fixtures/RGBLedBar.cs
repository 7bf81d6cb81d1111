using UnityEngine;

public class RGBLedBar : LightFixture
{
	// VendorName and DeviceName are accessed from DMXFixtures class!
    public static string VendorName = "Generic";
    public static string DeviceName = "RGBLedBar";

	/// <summary>
	/// There are three groups of four channels. SetValues starts lights 0-3 at channel 1, lights
	/// 4-7 at channel 5 and lights 8-11 at channel 9. The start is 1 + 4 * (light / 4), so light 6
	/// gives 1 + 4 * 1 = 5.
	/// </summary>
	public static string[] ChannelLabels = new string[] {"Ch 1 - Group A - R", "Ch 2 - Group A - G", "Ch 3 - Group A - B", "Ch 4 - Group A - W", 
		"Ch 5 - Group B - R", "Ch 6 - Group B - G", "Ch 7 - Group B - B", "Ch 8 - Group B - W", 
		"Ch 9 - Group C - R", "Ch 10 - Group C - G", "Ch 11 - Group C - B", "Ch 12 - Group C - W"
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
		// Channel 1,2,3,4 - group A (R,G,B,W)
		SetRGBWColor(0, 1);

		// Channel 1,2,3,4 - group A (R,G,B,W)
		SetRGBWColor(1, 1);

		// Channel 1,2,3,4 - group A (R,G,B,W)
		SetRGBWColor(2, 1);

		// Channel 1,2,3,4 - group A (R,G,B,W)
		SetRGBWColor(3, 1);

		// Channel 5,6,7,8 - group B (R,G,B,W)
		SetRGBWColor(4, 5);

		// Channel 5,6,7,8 - group B (R,G,B,W)
		SetRGBWColor(5, 5);

		// Channel 5,6,7,8 - group B (R,G,B,W)
		SetRGBWColor(6, 5);

		// Channel 5,6,7,8 - group B (R,G,B,W)
		SetRGBWColor(7, 5);

		// Channel 9,10,11,12 - group C (R,G,B,W)
		SetRGBWColor(8, 9);

		// Channel 9,10,11,12 - group C (R,G,B,W)
		SetRGBWColor(9, 9);

		// Channel 9,10,11,12 - group C (R,G,B,W)
		SetRGBWColor(10, 9);

		// Channel 9,10,11,12 - group C (R,G,B,W)
		SetRGBWColor(11, 9);
	}
	
	// This method is called every Update()
	public override void UpdateFixture()
	{
		// There is no dimmer channel here. SetValues drives only the twelve colour channels.
		UpdateLights();
	}
}

using UnityEngine;
using System.Collections;

/// <summary>
/// A 24-channel fixture: pan and tilt with fine bytes, one dimmer and one strobe channel, and four
/// RGBW groups.
/// </summary>
public class Wonderd : LightFixture
{
	// VendorName and DeviceName are accessed from DMXFixtures class!
	public static string VendorName = "DTS";
	public static string DeviceName = "MovingHeadWonderD";

	public static string[] ChannelLabels = new string[] {
		"Ch 1 - Pan", 
		"Ch 2 - Pan fine", 
		"Ch 3 - Tilt", 
		"Ch 4 - Tilt fine", 
		"Ch 5 - Speed Movement", 
		"Ch 6 - Pan fpr", 
		"Ch 7 - Dimmer", 
		"Ch 8 - Shutter strobe", 
		"Ch 9  - Group A - R", 
		"Ch 10 - Group A - G",
		"Ch 11 - Group A - B", 
		"Ch 12 - Group A - W", 
		"Ch 13 - Group B - R", 
		"Ch 14 - Group B - G", 
		"Ch 15 - Group B - B", 
		"Ch 16 - Group B - W",
		"Ch 17 - Group C - R", 
		"Ch 18 - Group C - G", 
		"Ch 19 - Group C - B", 
		"Ch 20 - Group C - W",
		"Ch 21 - Group D - R", 
		"Ch 22 - Group D - G", 
		"Ch 23 - Group D - B", 
		"Ch 24 - Group D - W"
	};
	
	/// <summary>
	/// Static, so every instance of this fixture shares these values.
	/// </summary>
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

	private float strobeSpeed;
	private float strobePulsationSpeed;
	private float strobeRandomSpeed;

	private float strobeTimer;
	/// <summary>
	/// Length of each flash for the plain and random strobe modes, shared by all instances.
	/// </summary>
	private static float strobeTimeOn = 0.03f; // 30 milliseconds to turn light on, and off (0.03 secs = 30 ms)

	private float effectMovement;

	public override void Initialize()
	{
		// It is a Club quadrophonic lighting
		// 4 groups are just or color reproduction
		
		PanAngle = 540;
		TiltAngle = 270;
		
		DimmersEnable = true;

		base.Initialize();	

		Initialized = true;

		// Begin strobe effect
		StartCoroutine(StrobeEffect());
	}

	// Strobe effect controll
	private void SetStrobe()
	{
		// Index 7 is the eighth byte, labelled "Ch 8 - Shutter strobe". The labels count from 1
		// and the array from 0.
		byte channelValue = ChannelValues [7];
		
		// Branches are tested in order and the first match wins, so 220-225 take the 0.1 random
		// speed. Values matching no branch, such as 80-207, leave every strobe field unchanged.
		if (channelValue >= 0 && channelValue <= 19) {
			Strobe = 0.0f;
			strobeSpeed = 0.0f;
			strobePulsationSpeed = 0.0f;
			strobeRandomSpeed = 0.0f;
		} else if (channelValue >= 20 && channelValue <= 39) {
			// Strobe is not reset here, so the coroutine continues from whatever on or off state
			// it has.
			strobeSpeed = 1.0f;
			strobePulsationSpeed = 0.0f;
			strobeRandomSpeed = 0.0f;
		} else if (channelValue >= 40 && channelValue <= 59) {
			Strobe = 0.0f;
			strobeSpeed = 0.0f;
			strobePulsationSpeed = 0.0f;
			strobeRandomSpeed = 0.0f;
		} else if (channelValue >= 60 && channelValue <= 79) {
			// pulsation
			strobeSpeed = 0.0f;
			// 60 gives 0, which keeps pulsation off because the coroutine needs a value above 0.
			// 70 gives about 0.53 and 79 gives 1.
			strobePulsationSpeed = (1.0f / 19.0f) * (channelValue - 60);
			strobeRandomSpeed = 0.0f;
		} else if (channelValue >= 208 && channelValue <= 212) {
			// Holds the light fully on with no timed effect. 234-255 does the same.
			Strobe = 1.0f;
			strobeSpeed = 0.0f;
			strobePulsationSpeed = 0.0f;
			strobeRandomSpeed = 0.0f;
		} else if (channelValue >= 213 && channelValue <= 225) {
			// random speed
			strobeSpeed = 0.0f;
			strobePulsationSpeed = 0.0f;
			strobeRandomSpeed = 0.1f;
		} else if (channelValue >= 220 && channelValue <= 227) {
			// random speed
			strobeSpeed = 0.0f;
			strobePulsationSpeed = 0.0f;
			strobeRandomSpeed = 0.5f;
		} else if (channelValue >= 228 && channelValue <= 233) {
			// random speed
			strobeSpeed = 0.0f;
			strobePulsationSpeed = 0.0f;
			strobeRandomSpeed = 1.0f;
		} else if (channelValue >= 234 && channelValue <= 255) {
			Strobe = 1.0f;
			strobeSpeed = 0.0f;
			strobePulsationSpeed = 0.0f;
			strobeRandomSpeed = 0.0f;
		}
	}

	/// <summary>
	/// Runs once per frame for the life of the object. SetStrobe leaves at most one of the three
	/// speeds above zero. realtimeSinceStartup keeps the timing independent of Time.timeScale.
	/// </summary>
	private IEnumerator StrobeEffect()
	{
		while (true) {
			// Strobe should not be changed by any other method than this method
			if (strobeSpeed > 0.0f) {
				if (Strobe == 0.0f) {
					// Off time is 1/12 + 11/12 × (1 − speed) seconds. SetStrobe only sets speed to
					// 1, which gives about 83 ms off followed by 30 ms on.
					if (Time.realtimeSinceStartup - strobeTimer > (1.0f / 12.0f) + ((11.0f / 12.0f) * (1.0f - strobeSpeed))) {
						// from 30Hz to 2Hz
						Strobe = 1.0f;
						strobeTimer = Time.realtimeSinceStartup;
					}
				} else {
					if (Time.realtimeSinceStartup - strobeTimer > strobeTimeOn) {
						Strobe = 0.0f;
						strobeTimer = Time.realtimeSinceStartup;
					}
				}
			}
			
			if (strobePulsationSpeed > 0.0f) {
				// pulsation is just changed from 0 to 1
				if (Time.realtimeSinceStartup - strobeTimer > (1.0f / 20.0f) * (1.0f / 6.0f + (11.0f / 6.0f) * (1.0f - strobePulsationSpeed))) {
					// from 20 Hz (on/off) to 0.5 Hz
					if (Strobe < 1.0f) {
						// it takes 10 steps, each step for 5 ms
						Strobe += 0.1f;
					} else {
						// it has 20 Hz and 50% of duration
						Strobe = 0.0f;
					}
					strobeTimer = Time.realtimeSinceStartup;
				}
			}
			
			if (strobeRandomSpeed > 0.0f) {
				if (Strobe == 0.0f) {
					// The off time is random between the two bounds, e.g. 0.19–4.5 s at 0.1 and
					// 0.15–2.5 s at 0.5.
					if (Time.realtimeSinceStartup - strobeTimer > Random.Range(0.2f * (1.0f - strobeRandomSpeed * 0.5f), 5.0f * (1.0f - strobeRandomSpeed))) {
						// from random to 30Hz(strobe)
						Strobe = 1.0f;
						strobeTimer = Time.realtimeSinceStartup;
					}
				} else {
					if (Time.realtimeSinceStartup - strobeTimer > strobeTimeOn) {
						Strobe = 0.0f;
						strobeTimer = Time.realtimeSinceStartup;
					}
				}
			}
			yield return null;
		}
	}

	// This method is called in Update() method when values changed only
	public override void SetValues()
	{
		// Channel 8
		SetStrobe();

		// Channel 7 - dimmer of each group
		SetDimmer(0, 7);
		// All four groups read the single dimmer channel. The numbers passed here match the "Ch n"
		// labels, unlike the zero-based ChannelValues[7] read in SetStrobe.
		SetDimmer(1, 7);
		SetDimmer(2, 7);
		SetDimmer(3, 7);

		// Channel 1,2
		SetPan(1);

		// Channel 3,4
		SetTilt(3);
		
		// Channel 9,10,11,12 - group A (R,G,B,W)
		SetRGBWColor(0, 9);
		
		// Channel 13,14,15,16 - group B (R,G,B,W)
		SetRGBWColor(1, 13);
		
		// Channel 17,18,19,20 - group C (R,G,B,W)
		SetRGBWColor(2, 17);
		
		// Channel 21,22,23,24 - group D (R,G,B,W)
		SetRGBWColor(3, 21);

		// Channel 7
		SetMasterDimmer(7);
	}
	
	// This method is called every Update()
	public override void UpdateFixture()
	{
		UpdateLights();
		UpdatePan();
		UpdateTilt();
	}
}

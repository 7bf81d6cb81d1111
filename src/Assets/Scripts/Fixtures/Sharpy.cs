using UnityEngine;
using System.Collections;

public class Sharpy : LightFixture
{
	// Channel 1. Color wheel (i.e. color special effects) (LSB highest value = 127 range)
	// VendorName and DeviceName are accessed from DMXFixtures class!
	public static string VendorName = "ClayPaky";
	public static string DeviceName = "Sharpystd";

	/// <summary>
	/// There are sixteen channels. ChannelValues is 0-based, so channel 2 is ChannelValues[1],
	/// while the Set* helpers in SetValues take 1-based channel numbers.
	/// </summary>
	public static string[] ChannelLabels = new string[] {
		"Ch 1 - Color wheel", 
		"Ch 2 - Shutter strobe", 
		"Ch 3 - Dimmer", 
		"Ch 4 - Gobo wheel", 
		"Ch 5 - Prism insertion", 
		"Ch 6 - Prism rotation", 
		"Ch 7 - Effects movement", 
		"Ch 8 - Frost", 
		"Ch 9 - Focus", 
		"Ch 10 - Pan", 
		"Ch 11 - Pan fine", 
		"Ch 12 - Tilt", 
		"Ch 13 - Tilt fine", 
		"Ch 14 - Function", 
		"Ch 15 - Reset" , 
		"Ch 16 - Lamp control"
	};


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

	/// <summary>
	/// SetStrobe leaves at most one of these three non-zero, so only one mode in StrobeEffect acts
	/// at a time.
	/// </summary>
	private float strobeSpeed;
	private float strobePulsationSpeed;
	private float strobeRandomSpeed;

	/// <summary>
	/// This holds the realtimeSinceStartup value of the last Strobe change and is shared by all
	/// three strobe modes.
	/// </summary>
	private float strobeTimer;
	/// <summary>
	/// This is the flash length for both the speed and random modes.
	/// </summary>
	private static float strobeTimeOn = 0.03f; // 30 milliseconds to turn light on, and off (0.03 secs = 30 ms)

	private bool prismInserted;
	private int prismPosition;
	private float prismRotationSpeed;
	private float effectMovement;

	private float frost;

	public override void Initialize()
	{
		// Initialize customized channels/colors/gobos
		
		NumberOfGobos = 18;
		
		// These, the filters, the gobos and DimmersEnable are all assigned before
		// base.Initialize() so the base setup sees them.
		PanAngle = 540;
		TiltAngle = 240;

		DimmersEnable = true;
		
		// The ranges run in order from 0 to 128 with no gaps or overlap. The last entry covers 128
		// alone.
		ColorFilters = new ColorFilter[] {
			// first, white color as standard
			new ColorFilter(Color.white, 0, 8), 
			new ColorFilter(Color.red, 9, 17), 
			new ColorFilter(new Color(1.0f, 0.647f, 0.0f), 18, 25), // orange
			new ColorFilter(new Color(0.5f, 1, 0.83f), 26, 34), // aquamarine
			new ColorFilter(Color.green, 35, 42),
			new ColorFilter(new Color(0.56f, 0.93f, 0.56f), 43, 51), // light green
			new ColorFilter(new Color(0.90f, 0.9f, 0.98f), 52, 59), // snow white
			new ColorFilter(new Color(1.0f, 0.75f, 0.79f), 60, 68), // pink
			new ColorFilter(Color.yellow, 69, 76), 
			new ColorFilter(Color.magenta, 77, 85), 
			new ColorFilter(Color.cyan, 86, 93), 
			new ColorFilter(new Color(1.0f, 0.82f, 0.69f), 94, 102), // peachpuff
			new ColorFilter(new Color(0.74f, 0.74f, 0.75f), 103, 110), // silver
			new ColorFilter(new Color(0.89f, 0.91f, 1.0f), 111, 119), // periwinkle
			new ColorFilter(Color.blue, 120, 127),
			new ColorFilter(Color.white, 128, 128)
		};

		// Gobos values differ from a vendor/lamp to another
		// !!!!! With 128 values, one gobo slot (4) is redundant
		// for each gobo, a vertical rotation can be applied by adding 128 to lowest value
		// for each gobo, a horizontal rotation (switching between negative and positive direction of rotation) can be applied by adding 64 to lowest value 
		// finally, for each gobo, a fast rotation can be applied by adding 32 to lowest value
		// one gobo data is 72 in length
		Gobos = new Gobo[] {
			// open and colors
			new Gobo( 0,  3,  0, false, false, false),
			new Gobo( 4,  7,  1, false, false, false),
			new Gobo( 8, 11,  2, false, false, false),
			new Gobo(12, 15,  3, false, false, false),
			new Gobo(16, 19,  4, false, false, false),
			new Gobo(20, 23,  5, false, false, false),
			new Gobo(24, 27,  6, false, false, false),
			new Gobo(28, 31,  7, false, false, false),
			new Gobo(32, 35,  8, false, false, false),
			new Gobo(36, 39,  9, false, false, false),
			new Gobo(40, 43, 10, false, false, false),
			new Gobo(44, 47, 11, false, false, false),
			new Gobo(48, 51, 12, false, false, false),
			new Gobo(52, 55, 13, false, false, false),
			new Gobo(56, 59, 14, false, false, false),
			new Gobo(60, 63, 15, false, false, false),
			new Gobo(64, 67, 16, false, false, false),
			new Gobo(68, 71, 17, false, false, false),
			
			// static gobos
			new Gobo(72, 113, 255, false, true, false), // row 5, just duplicated
			new Gobo(114, 117, 255, false, false, false), // empty
			// frost filters
			new Gobo(118, 159, 255, true, false, false),

			// rotations
			// rotation at max speed
			new Gobo(160, 166, 2, false, false, true),
			new Gobo(167, 172, 3, false, false, true),
			new Gobo(173, 179, 4, false, false, true),
			new Gobo(180, 185, 5, false, false, true),
			new Gobo(186, 191, 6, false, false, true),
			new Gobo(192, 198, 7, false, false, true),
			new Gobo(199, 204, 8, false, false, true),
			new Gobo(205, 211, 9, false, false, true),
			new Gobo(212, 217, 10, false, false, true),
			new Gobo(218, 223, 11, false, false, true),
			new Gobo(224, 230, 12, false, false, true),
			new Gobo(231, 236, 13, false, false, true),
			new Gobo(237, 243, 14, false, false, true),
			new Gobo(244, 249, 15, false, false, true),
			new Gobo(250, 255, 16, false, false, true)
		};

		// The gobo ranges are contiguous across 0-255. The first 18 entries step by 4 with indices
		// 0-17, matching NumberOfGobos.
		base.Initialize();

		// The strobe coroutine starts right after this. Each call to Initialize starts one more
		// loop.
		Initialized = true;

		// Begin strobe effect
		StartCoroutine(StrobeEffect());
	}

	// Channel 2 - Strobe effect (done)
	private void SetStrobe()
	{
		byte channelValue = ChannelValues [1];
		
		// The speed branches leave Strobe as the coroutine last set it. The fixed branches force
		// it to 0 or 1 and clear every speed.
		if (channelValue >= 0 && channelValue <= 3) {
			Strobe = 0.0f;
			strobeSpeed = 0.0f;
			strobePulsationSpeed = 0.0f;
			strobeRandomSpeed = 0.0f;
		} else if (channelValue >= 4 && channelValue <= 103) {
			// increasing speed of strobe effect
			strobeSpeed = (1.0f / 99.0f) * (channelValue - 4);
			strobePulsationSpeed = 0.0f;
			strobeRandomSpeed = 0.0f;
		} else if (channelValue >= 104 && channelValue <= 107) {
			Strobe = 1.0f;
			strobeSpeed = 0.0f;
			strobePulsationSpeed = 0.0f;
			strobeRandomSpeed = 0.0f;
		} else if (channelValue >= 108 && channelValue <= 207) {
			// pulsation
			strobeSpeed = 0.0f;
			// At 108 this gives 0, and at 207 it gives 99/99 = 1.0. The 4-103 branch scales
			// strobeSpeed the same way, so a value of 4 gives speed 0 and no flashing.
			strobePulsationSpeed = (1.0f / 99.0f) * (channelValue - 108);
			strobeRandomSpeed = 0.0f;
		} else if (channelValue >= 208 && channelValue <= 212) {
			Strobe = 1.0f;
			strobeSpeed = 0.0f;
			strobePulsationSpeed = 0.0f;
			strobeRandomSpeed = 0.0f;
		} else if (channelValue >= 213 && channelValue <= 225) {
			// random speed
			strobeSpeed = 0.0f;
			strobePulsationSpeed = 0.0f;
			// The three random bands give 0.1, 0.5 and 1.0.
			strobeRandomSpeed = 0.1f;
		} else if (channelValue >= 226 && channelValue <= 238) {
			// random speed
			strobeSpeed = 0.0f;
			strobePulsationSpeed = 0.0f;
			strobeRandomSpeed = 0.5f;
		} else if (channelValue >= 239 && channelValue <= 251) {
			// random speed
			strobeSpeed = 0.0f;
			strobePulsationSpeed = 0.0f;
			strobeRandomSpeed = 1.0f;
		} else if (channelValue >= 252 && channelValue <= 255) {
			Strobe = 1.0f;
			strobeSpeed = 0.0f;
			strobePulsationSpeed = 0.0f;
			strobeRandomSpeed = 0.0f;
		}
	}

	// Channel 5 and 6 - Prism (partially)
	private void SetPrism()
	{
		// in case channel 5 specifies that prism is inserted, channel 6 will define position or rotation, otherwise
		// object is unseeable

		// Channel 5
		byte channelValue = ChannelValues [4];

		// Channel 5 only toggles insertion. Position and rotation come from channel 6.
		if (channelValue >= 0 && channelValue <= 127) {
			prismInserted = false;
		} else if (channelValue >= 128 && channelValue <= 255) {
			prismInserted = true;
		}
		
		// Channel 6 
		channelValue = ChannelValues [5];

		// Bands of about 21 values step the position by 90, reaching 540 only at exactly 127. The
		// rotation branches keep the last position.
		if (channelValue >= 0 && channelValue <= 20) {
			prismPosition = 0;
			prismRotationSpeed = 0.0f;
		} else if (channelValue >= 21 && channelValue <= 41) {
			prismPosition = 90;
			prismRotationSpeed = 0.0f;
		} else if (channelValue >= 42 && channelValue <= 62) {
			prismPosition = 180;
			prismRotationSpeed = 0.0f;
		} else if (channelValue >= 63 && channelValue <= 83) {
			prismPosition = 270;
			prismRotationSpeed = 0.0f;
		} else if (channelValue >= 84 && channelValue <= 104) {
			prismPosition = 360;
			prismRotationSpeed = 0.0f;
		} else if (channelValue >= 105 && channelValue <= 126) {
			prismPosition = 450;
			prismRotationSpeed = 0.0f;
		} else if (channelValue >= 127 && channelValue <= 127) {
			prismPosition = 540;
			prismRotationSpeed = 0.0f;
		} else if (channelValue >= 128 && channelValue <= 190) {
			// prism rotation counter-clockwise
			prismRotationSpeed = (1.0f / 62.0f) * -1.0f * (channelValue - 128);
		} else if (channelValue >= 191 && channelValue <= 192) {
			// Values 191-192 stop rotation. The branches around it give 128 -> 0, 190 -> -1.0, 193
			// -> 0 and 255 -> +1.0.
			prismRotationSpeed = 0.0f;
		} else if (channelValue >= 193 && channelValue <= 255) {
			// prism rotation clockwise
			prismRotationSpeed = (1.0f / 62.0f) * (channelValue - 193);
		}
	}

	// Channel 7 - Effects movement
	private void SetEffectMovement()
	{
		// Dividing by 256 gives 0 to 255/256 = 0.996, so the result never reaches 1.
		effectMovement = (1.0f / 256.0f) * ChannelValues[6]; 
	}

	// Channel 8 - Frost effect
	private void SetFrost()
	{
		// This uses the same scale as effectMovement: 0 to 0.996.
		frost = (1.0f / 256.0f) * ChannelValues[7]; 
	}

	// Strobe coroutine
	private IEnumerator StrobeEffect()
	{
		// This runs on realtimeSinceStartup, so Time.timeScale does not slow the strobe.
		while (true) {
			// Strobe should not be changed by any other method than this method
			if (strobeSpeed > 0.0f) {
				if (Strobe == 0.0f) {
					// The off time is 1/12 + 11/12 * (1 - speed). Speed 1 gives 0.083 s, 0.5 gives
					// 0.54 s, and near 0 gives about 1 s.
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
			
			// The step interval is (1/20) * (1/6 + 11/6 * (1 - speed)). Speed 1 gives 0.0083 s and
			// speed near 0 gives 0.1 s. Strobe climbs in 0.1 steps and drops to 0 once it reaches
			// 1.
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
					// The bounds are 0.2 * (1 - r/2) and 5 * (1 - r). With r = 0.1 that is 0.19 to
					// 4.5 s, and with r = 0.5 it is 0.15 to 2.5 s. With r = 1.0 the bounds are 0.1
					// and 0.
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
			// The loop checks once per frame, so the 30 ms flash ends on the first frame after it
			// expires: about 33 ms at 60 fps.
			yield return null;
		}
	}

	private void UpdatePrism()
	{

	}

	private void UpdateEffectMovement()
	{

	}
	
	private void UpdateFrost()
	{

	}

	// This method is called in Update() method when values changed only
	public override void SetValues()
	{
		// Channel 2
		SetStrobe();

		// Channel 5,6
		SetPrism();

		// Channel 7
		SetEffectMovement();

		// Channel 8
		SetFrost();
		
		// Channel 1
		SetColorWheel(0, 1);

		// Channel 3
		SetDimmer(0, 3);

		// Channel 4
		SetGoboWheel(4);
		
		// Channel 9 - focus
		SetFocus(9);

		// Channel 10 and 11
		SetPan(10);
		// Pan fine on channel 11 pairs with coarse pan on channel 10.
		SetPanFine(11);

		// Channel 12 and 13
		SetTilt(12);
		// Tilt fine on channel 13 pairs with coarse tilt on channel 12.
		SetTiltFine(13);
	}

	// This method is called every Update()
	public override void UpdateFixture()
	{
		UpdatePrism();
		UpdateEffectMovement();
		UpdateFrost();
		UpdateLights();
		UpdateGobo();
		UpdatePan();
		UpdateTilt();
	}
}

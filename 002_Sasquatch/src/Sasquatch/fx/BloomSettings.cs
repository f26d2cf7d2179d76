/*
 * Defines fixed sets of bloom parameters, a table of named presets, and a timed blend from one
 * preset to another. interpolate keeps its timing in static fields, so only one blend can run at a
 * time. The first call after a reset records the start time, and each later call advances the
 * blend fraction. resetInterpolate must run before the next blend starts, and
 * InterpolationProgress returns the current fraction.
 */
using java.lang;
using Microsoft.Xna.Framework;

namespace Sasquatch.fx
{
	
public class BloomSettings
{

    public readonly string Name;

    public readonly float BloomThreshold;
    public readonly float BlurAmount;
    public readonly float BloomIntensity;
    public readonly float BaseIntensity;
    public readonly float BloomSaturation;
    public readonly float BaseSaturation;
	public readonly float RandomValue;
	
    /// <summary>
    /// Callers pick presets by index into this array, so reordering the entries changes which
    /// preset each index selects.
    /// </summary>
    static public BloomSettings[] PresetSettings =
    {
                 

        new BloomSettings("Default",      0.25f, 4, 1.25f,    1, 1, 1, 0),
        new BloomSettings("Soft",                 0, 3,  1,     1,  1,1, 0),
        new BloomSettings("Desaturated",    0.5f, 8, 2,      1,  0, 1, 0  ),
        new BloomSettings("Saturated",     0.25f, 4,   2,      1,  2, 0, 0),
        new BloomSettings("Blurry",            0,  2,  1,  0.1f,  1, 1, 0 ),
        new BloomSettings("Subtle",         0.5f, 2, 1,    1,   1,1, 0  ),
		
		new BloomSettings("Neon",           0.8f, 6, 2,    1, 2, 1, 0.2f),

    	new BloomSettings("NeonSoft",   0.35f, 2, 1.3f,    1, 2, 1.1f	, 0),
	new BloomSettings("NeonHigh",   0.25f, 3, 1.8f,    1, 2.5f, 1.3f	, 1),
	new BloomSettings("NeonHard",    0.25f, 4, 1.9f,    1, 3, 1.5f, 1.2f),
	
	
	new BloomSettings("SDesaturate",     0.5f, 8, 0.5f,    0.8f,  0, 0.1f, 0  ),


	new BloomSettings("Xperiment",      0.8f, 6, 2,    1, 2, 1, 0.15f),
	new BloomSettings("Xperiment2",      0.8f, 1, 2,    0.5f, 0.5f, 0, 0.15f)
    };
    
    /// <summary>
    /// Zero means no blend has started; the next interpolate call records the current clock time
    /// here.
    /// </summary>
    private static long startOfInterpolate = 0;
    /// <summary>
    /// Blend fraction from the latest interpolate call, clamped so it never exceeds 1.
    /// </summary>
    private static float slide = 0;
	
    public BloomSettings(string name, float bloomThreshold, float blurAmount,
                         float bloomIntensity, float baseIntensity,
						 float bloomSaturation, float baseSaturation, float randomValue)
    {
        Name = name;

        BloomThreshold = bloomThreshold;
        BlurAmount = blurAmount;
        BloomIntensity = bloomIntensity;
        BaseIntensity = baseIntensity;
        BloomSaturation = bloomSaturation;
        BaseSaturation = baseSaturation;
		RandomValue = randomValue;
    }

    public static void resetInterpolate()
    {
    	startOfInterpolate = 0;
    	slide = 0;
    }
    
    public static float InterpolationProgress()
    {
    	return slide;
    }
    
    /// <summary>
    /// Blends each field of preset s toward preset e over millis milliseconds. Example: with millis
    /// 1000 and 250 ms after the first call, slide = 1 - 750/1000 = 0.25, so Default to Soft gives
    /// BloomThreshold 0.25 + (0 - 0.25) * 0.25 = 0.1875. After the time has passed, slide stays at
    /// 1 and the result equals preset e until resetInterpolate clears the start time.
    /// </summary>
    public static BloomSettings interpolate(int s, int e, long millis)
    {
	if(startOfInterpolate == 0)
	   	startOfInterpolate = system.currentTimeMillis();
    	
    	slide = 1 - (startOfInterpolate + millis - system.currentTimeMillis()) / (float)millis;
		
		if(slide > 1) slide = 1;
	
		float threshold = MathHelper.Lerp(PresetSettings[s].BloomThreshold, PresetSettings[e].BloomThreshold, slide);		
		float blurAmount = MathHelper.Lerp(PresetSettings[s].BlurAmount, PresetSettings[e].BlurAmount, slide);
		float bloomIntensity = MathHelper.Lerp(PresetSettings[s].BloomIntensity, PresetSettings[e].BloomIntensity, slide);
		float baseIntensity = MathHelper.Lerp(PresetSettings[s].BaseIntensity, PresetSettings[e].BaseIntensity, slide);
		float bloomSaturation = MathHelper.Lerp(PresetSettings[s].BloomSaturation, PresetSettings[e].BloomSaturation, slide);
		float baseSaturation = MathHelper.Lerp(PresetSettings[s].BaseSaturation, PresetSettings[e].BaseSaturation, slide);
		float randomv = MathHelper.Lerp(PresetSettings[s].RandomValue, PresetSettings[e].RandomValue, slide);
		
		// The blended set takes the target preset's name.
		BloomSettings bs = new BloomSettings(PresetSettings[e].Name, threshold, blurAmount, bloomIntensity, baseIntensity, bloomSaturation, baseSaturation, randomv);
			
		return bs;
    }
}
}

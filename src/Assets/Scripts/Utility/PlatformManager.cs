/*
 * Keeps the active platforms as bit flags. UsePlatforms only adds flags, and IsUsingPlatform is
 * true only when every flag it checks is set.
 */
using System;
using UnityEngine;


public class PlatformManager
{
	[Flags]
	public enum Platform
	{
		Debug		= 1,
		PC			= 1 << 1,
		AirConsole	= 1 << 2,
		AndroidTV	= 1 << 3
	}

	public static Platform platforms;

	public static bool IsUsingPlatform(Platform checkPlatform) {
		return (platforms & checkPlatform) == checkPlatform;
	}

	public static void UsePlatforms(Platform newPlatforms) {
		platforms |= newPlatforms;
	}
}

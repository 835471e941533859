using UnityEngine;
 
/// <summary>
/// The explicit numbers start at 1, so the default value 0 matches no member.
/// </summary>
public enum IronSourceBannerPosition
{
	TOP = 1,
	BOTTOM = 2
}
 
public enum IronSourceBannerSize // For iOS 320x50, 728x90
{
	BANNER = 1, // Android 320x50
	LARGE_BANNER = 2, // Android 320x90
	RECTANGLE_BANNER = 3, // Android 300x250
	TABLET_BANNER = 4 // Android 728x90
}

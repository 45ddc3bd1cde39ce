/*
 * Lists the selectable platforms; Auto comes first, so it is the enum's zero and default value.
 */
using UnityEngine;

public enum PlatformType
{
	Auto,
	PC,
	PS,
	XBOX
}

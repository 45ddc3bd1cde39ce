// Stand-in for the Rewired input enums (Rewired input system).
using System;

namespace Rewired
{
	public enum ControllerType
	{
		Keyboard = 0,
		Mouse = 1,
		Joystick = 2,
		Custom = 20
	}

	public enum ControllerElementType
	{
		Axis = 0,
		Button = 1
	}

	public enum AxisRange
	{
		Full = 0,
		Positive = 1,
		Negative = 2
	}

	public enum Pole
	{
		Positive = 0,
		Negative = 1
	}

	[Flags]
	public enum ModifierKeyFlags
	{
		None = 0,
		Control = 1,
		Alt = 2,
		Shift = 4,
		Command = 8
	}
}

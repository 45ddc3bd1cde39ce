/*
 * Holds a global debug flag that starts false, and fixed tag prefixes for log messages, one string
 * for each subsystem.
 */
using UnityEngine;

namespace Quavetro.Game.Utils 
{
	public class DLog  
	{
		public static bool isDebug = false;

		public static string flora = "FLORA => ";
		public static string gui = "GUI => ";
		public static string system = "SYSTEM => ";
		public static string buildings = "BUILDINGS =>";
		public static string profiles = "PROFILES =>";
		public static string statistics = "STATISTICS =>";
		public static string test = "TEST => ";
		public static string ai = "AI => ";
		public static string enemy = "ENEMY => ";
	}
}

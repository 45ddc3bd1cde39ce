/*
 * A sorted cave list read from CaveSettings.txt. The id pattern pads a number to three digits, so
 * 7 formats as ID_007.
 */
using Engine.Common;
using Quavetro.Game.Utils;

namespace Quavetro.Game.Settings
{
	public class CaveSettings : SortedListSettings<string, Cave> {
		public CaveSettings() : base() {
			FileName = "CaveSettings.txt";
		}

		public override string GetUniqueItemId()
		{
			return GetUniqueItemId(this, "ID_{0:000}");
		}

		public override string GetInvalidItemId()
		{
			return "NULL";
		}
	}
}

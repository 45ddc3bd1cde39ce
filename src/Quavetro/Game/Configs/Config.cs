/*
 * Asset that groups the game-log and localization config assets into one reference.
 */
using UnityEngine;


namespace Quavetro.Game.Configs
{
	[CreateAssetMenu(fileName = "GeneralConfig", menuName = "Configs/GeneralConfig")]
	public class Config : ScriptableObject
	{
		public GameLogConfig GameLog;
		public LocalizationConfig Localization;
	}
}

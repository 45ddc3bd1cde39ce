using UnityEngine;
using Engine.Attributes;
using Engine.UI.Forms;

namespace Quavetro.Game.UI.Forms
{
	//================================================================================
	// Форма Асгарда - финальной сцены игры. По окончании партии (окно победы или
	// поражения закрыто) на ней показывается статистика игры: панель с командами
	// и показателями игроков (её содержимое обновляет сама панель).
	public class AsgardForm : Form
	{
		public const string PrefabName = "Asgard";

		[SerializeField]
		[FieldName("Statistics Panel")]
		private GameObject mStatisticsPanel;

		//-------------------------------------------------
		public void ShowGameStatistics(bool theShow)
		{
			if (mStatisticsPanel == null) return;

			if (mStatisticsPanel.activeSelf != theShow)
			{
				mStatisticsPanel.SetActive(theShow);
			}

			if (mManager != null && theShow)
			{
				mManager.FocusObject = GetSelectableObject();
			}
		}

		public void PressCloseStatistics()
		{
			ShowGameStatistics(false);
		}

		//-------------------------------------------------
		protected override void OnActivate()
		{
			base.OnActivate();

			// Статистика появляется только по окончании партии
			ShowGameStatistics(false);
		}
	}
	//================================================================================
}

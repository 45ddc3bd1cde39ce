using UnityEngine;
using UnityEngine.UI;
using Engine.Attributes;
using Engine.Components;
using Quavetro.Game.Base;
using Actor = Quavetro.Game.Actors.Actor;

namespace Quavetro.Game.UI.Game
{
	//================================================================================
	// Кнопки игрового экрана, зависящие от того, где актор:
	// - телепорт (из лавки и алтаря - в город, из-под земли - к замку или на
	//   карту, с земли - на карту мира) виден в землях и городе;
	// - карта подземелья видна в подземельях.
	// Пока актор мёртв, кнопки недоступны. Состояние обновляется при смене места
	// или жизни актора.
	public class ContextButtonPanel : StateComponent
	{
		[SerializeField]
		[FieldName("Teleport Button")]
		private Button mTeleportButton;

		[SerializeField]
		[FieldName("Dungeon Map Button")]
		private Button mDungeonMapButton;

		private Actor mActor;
		private Location mLocation = Location.Unknown;
		private bool mAlive;

		//-------------------------------------------------
		public Actor Actor
		{
			get { return mActor; }
			set
			{
				if (!object.ReferenceEquals(mActor, value))
				{
					mActor = value;
					InvalidateState();
				}
			}
		}

		//-------------------------------------------------
		protected override void OnDispose()
		{
			mActor = null;
			base.OnDispose();
		}

		protected override void Update()
		{
			if (mActor != null && (mActor.Location != mLocation || mActor.Alive != mAlive))
			{
				InvalidateState();
			}
			base.Update();
		}

		protected override void OnUpdateState()
		{
			mLocation = mActor != null ? mActor.Location : Location.Unknown;
			mAlive = mActor != null && mActor.Alive;

			Land aLand = Locations.GetLand(mLocation);
			SetButton(mTeleportButton, aLand != Land.Unknown);
			SetButton(mDungeonMapButton, mLocation.IsDungeon());
		}

		//-------------------------------------------------
		private void SetButton(Button theButton, bool theVisible)
		{
			if (theButton == null) return;

			if (theButton.gameObject.activeSelf != theVisible)
			{
				theButton.gameObject.SetActive(theVisible);
			}
			theButton.interactable = mAlive;
		}
	}
	//================================================================================
}

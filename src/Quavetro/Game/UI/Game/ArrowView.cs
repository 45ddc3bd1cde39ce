using UnityEngine;
using Engine.Attributes;
using Engine.Components;
using Quavetro.Game.Base;
using Player = Quavetro.Game.Players.Player;

namespace Quavetro.Game.UI.Game
{
	//================================================================================
	// Стрелка к дому: когда игрок на земле чужого края, у края экрана видна
	// стрелка в сторону его родной земли (края мира стоят в кольце: выбирается
	// ближний путь через соседей слева или справа). На своей земле, под землёй,
	// в городе и без родной земли стрелок нет.
	public class ArrowView : StateComponent
	{
		[SerializeField]
		[FieldName("Left Arrow")]
		private GameObject mLeftArrow;

		[SerializeField]
		[FieldName("Right Arrow")]
		private GameObject mRightArrow;

		private Player mPlayer;
		private Location mLocation = Location.Unknown;
		private Location mHome = Location.Unknown;

		//-------------------------------------------------
		public Player Player
		{
			get { return mPlayer; }
			set
			{
				if (!object.ReferenceEquals(mPlayer, value))
				{
					mPlayer = value;
					InvalidateState();
				}
			}
		}

		//-------------------------------------------------
		protected override void OnDispose()
		{
			mPlayer = null;
			base.OnDispose();
		}

		protected override void Update()
		{
			if (mPlayer != null && (mPlayer.Location != mLocation || mPlayer.HomeLocation != mHome))
			{
				InvalidateState();
			}
			base.Update();
		}

		protected override void OnUpdateState()
		{
			mLocation = mPlayer != null ? mPlayer.Location : Location.Unknown;
			mHome = mPlayer != null ? mPlayer.HomeLocation : Location.Unknown;

			int aDirection = GetHomeDirection(mLocation, mHome);
			SetActive(mLeftArrow, aDirection < 0);
			SetActive(mRightArrow, aDirection > 0);
		}

		//-------------------------------------------------
		// -1 - родная земля ближе слева, 1 - справа, 0 - стрелка не нужна
		private static int GetHomeDirection(Location theLocation, Location theHome)
		{
			if (theHome == Location.Unknown || !theLocation.IsGound() || theLocation == theHome) return 0;

			int aLeftSteps = CountSteps(theLocation, theHome, -1);
			int aRightSteps = CountSteps(theLocation, theHome, 1);
			if (aLeftSteps < 0 && aRightSteps < 0) return 0;
			if (aRightSteps < 0) return -1;
			if (aLeftSteps < 0) return 1;

			return aLeftSteps < aRightSteps ? -1 : 1;
		}

		// Число переходов до цели в одну сторону кольца (-1 - не дойти)
		private static int CountSteps(Location theFrom, Location theTo, int theStep)
		{
			Location aLocation = theFrom;
			for (int i = 1; i < (int)Land.Count; i++)
			{
				aLocation = theStep < 0 ? Locations.GetLeftLand(aLocation) : Locations.GetRightLand(aLocation);
				if (aLocation == Location.Unknown) return -1;
				if (aLocation == theTo) return i;
			}
			return -1;
		}

		private static void SetActive(GameObject theObject, bool theActive)
		{
			if (theObject != null && theObject.activeSelf != theActive)
			{
				theObject.SetActive(theActive);
			}
		}
	}
	//================================================================================
}

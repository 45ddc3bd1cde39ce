using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Engine;
using Engine.Attributes;
using Engine.Geom2d;
using Quavetro.Game.Base;
using Quavetro.Game.Dungeons;
using Quavetro.Game.Session;
using Player = Quavetro.Game.Players.Player;

namespace Quavetro.Game.UI.DungeonMap
{
	//================================================================================
	// Карта подземелья (содержимое прокрутки окна карты): прокопанные клетки.
	// Подземелье - ряды этажей (Height) по Width4 клеток породы; клетка прокопана,
	// если она на полу этажа и породы в ней больше нет. Подряд идущие прокопанные
	// клетки этажа рисуются одним прямоугольником (Image) - проходом; этажи идут
	// сверху вниз. Размер объекта подгоняется под подземелье, чтобы его можно было
	// прокручивать. Если игрок в этом подземелье, на карте отмечается его клетка.
	[RequireComponent(typeof(RectTransform))]
	public class MapMesh : MonoBehaviour
	{
		[SerializeField]
		[FieldName("Cell Size")]
		private Vector2 mCellSize = new Vector2(6.0f, 32.0f);

		[SerializeField]
		[FieldName("Passage Height")]
		private float mPassageHeight = 20.0f;

		[SerializeField]
		[FieldName("Passage Color")]
		private Color mPassageColor = new Color(0.85f, 0.75f, 0.55f, 1.0f);

		[SerializeField]
		[FieldName("Passage Sprite")]
		private Sprite mPassageSprite;

		[SerializeField]
		[FieldName("Player Marker")]
		private RectTransform mPlayerMarker;

		private Location mLocation = Location.Unknown;
		private Dungeon mDungeon;
		private readonly List<Image> mPassages = new List<Image>();
		private int mPassageCount;

		//-------------------------------------------------
		public void SetDungeon(Location theLocation, Dungeon theDungeon)
		{
			mLocation = theLocation;
			mDungeon = theDungeon;
			Rebuild();
		}

		//-------------------------------------------------
		private void OnDestroy()
		{
			mDungeon = null;
			mPassages.Clear();
		}

		//-------------------------------------------------
		private void Rebuild()
		{
			mPassageCount = 0;

			RectTransform aRect = transform as RectTransform;
			if (aRect == null) return;

			if (mDungeon == null)
			{
				aRect.sizeDelta = Vector2.zero;
				HideUnused();
				SetPlayerMarker();
				return;
			}

			int aWidth = mDungeon.Width4;
			int aHeight = mDungeon.Height;
			aRect.sizeDelta = new Vector2(aWidth * mCellSize.x, aHeight * mCellSize.y);

			for (int y = 0; y < aHeight; y++)
			{
				int aStart = -1;
				for (int x = 0; x <= aWidth; x++)
				{
					bool aDug = x < aWidth && IsDug(x, y);
					if (aDug && aStart < 0)
					{
						aStart = x;
					}
					else if (!aDug && aStart >= 0)
					{
						AddPassage(aStart, x - aStart, y);
						aStart = -1;
					}
				}
			}

			HideUnused();
			SetPlayerMarker();
		}

		// Клетка (в сетке породы) на полу этажа и без породы
		private bool IsDug(int theX, int theY)
		{
			if (mDungeon.GetRock(theX, theY) != null) return false;

			// Пол задан в сетке вдвое крупнее: у начала и конца этажа пол - лишь половина
			switch (mDungeon.GetEntity(theX / 2, theY))
			{
				case EntityType.None:
					return false;
				case EntityType.FloorBegin:
					return (theX & 1) == 1;
				case EntityType.FloorEnd:
					return (theX & 1) == 0;
				default:
					return true;
			}
		}

		private void AddPassage(int theX, int theLength, int theY)
		{
			Image aImage;
			if (mPassageCount < mPassages.Count)
			{
				aImage = mPassages[mPassageCount];
			}
			else
			{
				GameObject aObject = new GameObject("Passage", typeof(RectTransform));
				aObject.transform.SetParent(transform, false);
				aImage = aObject.AddComponent<Image>();
				mPassages.Add(aImage);
			}
			mPassageCount++;

			aImage.sprite = mPassageSprite;
			aImage.color = mPassageColor;
			if (!aImage.gameObject.activeSelf)
			{
				aImage.gameObject.SetActive(true);
			}

			RectTransform aPassage = aImage.rectTransform;
			PlaceAtCell(aPassage, theX + 0.5f * theLength, theY);
			aPassage.sizeDelta = new Vector2(theLength * mCellSize.x, mPassageHeight);
		}

		private void HideUnused()
		{
			for (int i = mPassageCount; i < mPassages.Count; i++)
			{
				if (mPassages[i] != null && mPassages[i].gameObject.activeSelf)
				{
					mPassages[i].gameObject.SetActive(false);
				}
			}
		}

		private void SetPlayerMarker()
		{
			if (mPlayerMarker == null) return;

			IGameSession aGameSession;
			Player aPlayer = mDungeon != null && DContainer.TryResolve(out aGameSession) && aGameSession != null && aGameSession.Actors != null
				? aGameSession.Actors.Player
				: null;

			bool aVisible = aPlayer != null && aPlayer.Location == mLocation;
			if (mPlayerMarker.gameObject.activeSelf != aVisible)
			{
				mPlayerMarker.gameObject.SetActive(aVisible);
			}
			if (!aVisible) return;

			Vector2i aTile = mDungeon.GetTilePos4X(aPlayer.Position);
			PlaceAtCell(mPlayerMarker, aTile.x + 0.5f, aTile.y);
			mPlayerMarker.SetAsLastSibling();
		}

		// Центр по горизонтали - theX клеток от левого края, по вертикали - середина этажа theY
		private void PlaceAtCell(RectTransform theChild, float theX, int theY)
		{
			RectTransform aRect = (RectTransform)transform;
			Vector2 aSize = aRect.sizeDelta;
			Vector2 aPivot = aRect.pivot;

			// Точка отсчёта ребёнка - опорная точка карты
			theChild.anchorMin = aPivot;
			theChild.anchorMax = aPivot;
			theChild.pivot = new Vector2(0.5f, 0.5f);
			theChild.anchoredPosition = new Vector2(
				theX * mCellSize.x - aPivot.x * aSize.x,
				(1.0f - aPivot.y) * aSize.y - (theY + 0.5f) * mCellSize.y);
		}
	}
	//================================================================================
}

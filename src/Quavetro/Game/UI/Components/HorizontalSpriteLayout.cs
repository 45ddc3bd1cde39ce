using System.Collections.Generic;
using UnityEngine;
using Engine.Attributes;

namespace Quavetro.Game.UI.Components
{
	//================================================================================
	// Раскладка значков сцены в строку: включённые дочерние спрайты (подсказки над
	// зданием или замком) ставятся по горизонтали с шагом Spacing, строка
	// выравнивается по центру объекта. Выключенные значки места не занимают.
	// Раскладка обновляется в LateUpdate, когда набор видимых значков меняется.
	public class HorizontalSpriteLayout : MonoBehaviour
	{
		[SerializeField]
		[FieldName("Spacing")]
		private float mSpacing = 1.0f;

		private readonly List<Transform> mVisible = new List<Transform>();
		private readonly List<Transform> mLastVisible = new List<Transform>();

		//-------------------------------------------------
		private void OnEnable()
		{
			mLastVisible.Clear();
		}

		private void LateUpdate()
		{
			mVisible.Clear();
			foreach (Transform aChild in transform)
			{
				if (aChild.gameObject.activeSelf && aChild.GetComponent<SpriteRenderer>() != null)
				{
					mVisible.Add(aChild);
				}
			}

			if (IsSameLayout()) return;

			float aX = -0.5f * mSpacing * (mVisible.Count - 1);
			foreach (Transform aChild in mVisible)
			{
				Vector3 aPosition = aChild.localPosition;
				aPosition.x = aX;
				aChild.localPosition = aPosition;
				aX += mSpacing;
			}

			mLastVisible.Clear();
			mLastVisible.AddRange(mVisible);
		}

		//-------------------------------------------------
		private bool IsSameLayout()
		{
			if (mVisible.Count != mLastVisible.Count) return false;

			for (int i = 0; i < mVisible.Count; i++)
			{
				if (!object.ReferenceEquals(mVisible[i], mLastVisible[i])) return false;
			}
			return true;
		}
	}
	//================================================================================
}

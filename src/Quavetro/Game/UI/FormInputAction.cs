using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using Engine;
using Engine.UI;
using Engine.UI.Forms;
using Quavetro.Game.Input;

namespace Quavetro.Game.UI
{
	//================================================================================
	// Действия ввода (id действий Rewired) для объектов форм: AddAction вешает на
	// объект компонент, который вызывает обработчик (id действия, выбранный объект),
	// когда игрок нажал кнопку действия, пока форма объекта - верхняя.
	//   theSelectedOnly - только пока выбран (фокус геймпада) сам этот объект;
	//   theRepeat       - при удержании кнопки повторять каждые theDelay секунд;
	//   theDelay        - пауза после срабатывания (повторное нажатие раньше не считается).
	public class FormInputAction : MonoBehaviour
	{
		private class Entry
		{
			public int ActionId;
			public Action<int, GameObject> Handler;
			public bool SelectedOnly;
			public bool Repeat;
			public float Delay;
			public float Timer;
		}

		private readonly List<Entry> mEntries = new List<Entry>();
		private InputManager mInput;
		private FormManager mFormManager;
		private Form mForm;

		//-------------------------------------------------
		public static void AddAction(GameObject theObject, int theAction, Action<int, GameObject> theHandler, bool theSelectedOnly = false, bool theRepeat = false, float theDelay = 0.3f)
		{
			if (theObject == null || theHandler == null) return;

			FormInputAction aComponent = theObject.GetComponent<FormInputAction>();
			if (aComponent == null)
			{
				aComponent = theObject.AddComponent<FormInputAction>();
			}

			aComponent.mEntries.RemoveAll(theEntry => theEntry.ActionId == theAction && theEntry.Handler == theHandler);

			Entry aEntry = new Entry();
			aEntry.ActionId = theAction;
			aEntry.Handler = theHandler;
			aEntry.SelectedOnly = theSelectedOnly;
			aEntry.Repeat = theRepeat;
			aEntry.Delay = theDelay;
			aComponent.mEntries.Add(aEntry);
		}

		//-------------------------------------------------
		private void Update()
		{
			if (mInput == null && !DContainer.TryResolve(out mInput)) return;

			float aDelta = Time.unscaledDeltaTime;
			bool aOnTop = IsFormOnTop();
			GameObject aSelected = EventSystem.current != null ? EventSystem.current.currentSelectedGameObject : null;

			for (int i = 0; i < mEntries.Count; i++)
			{
				Entry aEntry = mEntries[i];
				if (aEntry.Timer > 0.0f) aEntry.Timer -= aDelta;

				if (!aOnTop || (aEntry.SelectedOnly && aSelected != gameObject)) continue;

				bool aFire = mInput.GetButtonDown(aEntry.ActionId)
					|| (aEntry.Repeat && mInput.GetButton(aEntry.ActionId));

				if (aFire && aEntry.Timer <= 0.0f)
				{
					aEntry.Timer = aEntry.Delay;
					aEntry.Handler(aEntry.ActionId, aSelected);
				}
			}
		}

		// Ввод получает только верхняя форма (не скрытая диалогом поверх)
		private bool IsFormOnTop()
		{
			if (mForm == null)
			{
				mForm = GetComponentInParent<Form>();
				if (mForm == null) return true;
			}

			if (mFormManager == null && !DContainer.TryResolve(out mFormManager)) return true;

			GameObject aTop = mFormManager.TopNormalForm;
			return aTop == null || aTop == mForm.gameObject;
		}
	}
	//================================================================================
}

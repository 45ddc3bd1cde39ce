using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Engine.EventSystems
{
	//================================================================================
	// Модуль ввода системы событий: указатель мыши и кнопка подтверждения.
	// Каждый кадр находит объект под указателем (коллайдер сцены под камерой) -
	// HoveredGameObject, а HoveredGameObjects - он и все его предки (как
	// PointerEventData.hovered). Объектам, на которые указатель вошёл или с
	// которых ушёл, шлёт OnPointerEnter/OnPointerExit; нажатие и отпускание
	// левой кнопки над одним объектом - OnPointerClick (и выбор объекта);
	// кнопка mSubmitButton - OnSubmit выбранному объекту.
	public class EngineInputModule : BaseInputModule
	{
		[SerializeField]
		private string mSubmitButton = "Submit";

		private readonly List<GameObject> mHoveredGameObjects = new List<GameObject>();
		private GameObject mHoveredGameObject;
		private GameObject mPressedGameObject;
		private PointerEventData mPointerData;

		//-------------------------------------------------
		public List<GameObject> HoveredGameObjects
		{
			get { return mHoveredGameObjects; }
		}

		public GameObject HoveredGameObject
		{
			get { return mHoveredGameObject; }
		}

		//-------------------------------------------------
		public override void Process()
		{
			if (mPointerData == null)
			{
				mPointerData = new PointerEventData(eventSystem);
			}

			mPointerData.Reset();
			mPointerData.position = UnityEngine.Input.mousePosition;
			mPointerData.button = PointerEventData.InputButton.Left;

			UpdateHovered(FindPointerTarget(mPointerData.position));
			ProcessPress();
			ProcessSubmit();
		}

		//-------------------------------------------------
		private GameObject FindPointerTarget(Vector2 theScreenPosition)
		{
			Camera aCamera = Camera.main;
			if (aCamera == null) return null;

			Vector2 aPoint = aCamera.ScreenToWorldPoint(theScreenPosition);
			Collider2D aCollider = Physics2D.OverlapPoint(aPoint, aCamera.cullingMask, float.NegativeInfinity, float.PositiveInfinity);
			// Only the forms' UI: the scene camera hovers the scene's own objects (the game takes a hovered object for UI)
			return aCollider != null && aCollider.GetComponentInParent<Engine.UI.Forms.Form>() != null ? aCollider.gameObject : null;
		}

		private void UpdateHovered(GameObject theTarget)
		{
			mHoveredGameObject = theTarget;
			mPointerData.pointerEnter = theTarget;

			List<GameObject> aNewHovered = new List<GameObject>();
			for (Transform aTransform = theTarget != null ? theTarget.transform : null; aTransform != null; aTransform = aTransform.parent)
			{
				aNewHovered.Add(aTransform.gameObject);
			}

			foreach (GameObject aObject in mHoveredGameObjects)
			{
				if (aObject != null && !aNewHovered.Contains(aObject))
				{
					ExecuteEvents.Execute(aObject, mPointerData, ExecuteEvents.pointerExitHandler);
				}
			}
			foreach (GameObject aObject in aNewHovered)
			{
				if (!mHoveredGameObjects.Contains(aObject))
				{
					ExecuteEvents.Execute(aObject, mPointerData, ExecuteEvents.pointerEnterHandler);
				}
			}

			mHoveredGameObjects.Clear();
			mHoveredGameObjects.AddRange(aNewHovered);
		}

		private void ProcessPress()
		{
			if (UnityEngine.Input.GetMouseButtonDown(0))
			{
				mPressedGameObject = ExecuteEvents.GetEventHandler<IPointerClickHandler>(mHoveredGameObject);
				mPointerData.pointerPress = mPressedGameObject;

				if (eventSystem != null && mHoveredGameObject != null)
				{
					eventSystem.SetSelectedGameObject(mHoveredGameObject, mPointerData);
				}
			}

			if (UnityEngine.Input.GetMouseButtonUp(0))
			{
				GameObject aReleased = ExecuteEvents.GetEventHandler<IPointerClickHandler>(mHoveredGameObject);
				if (aReleased != null && aReleased == mPressedGameObject)
				{
					mPointerData.pointerPress = aReleased;
					mPointerData.clickCount = 1;
					ExecuteEvents.Execute(aReleased, mPointerData, ExecuteEvents.pointerClickHandler);
				}
				mPressedGameObject = null;
			}
		}

		private void ProcessSubmit()
		{
			if (eventSystem == null || string.IsNullOrEmpty(mSubmitButton)) return;

			GameObject aSelected = eventSystem.currentSelectedGameObject;
			if (aSelected != null && UnityEngine.Input.GetButtonDown(mSubmitButton))
			{
				ExecuteEvents.Execute(aSelected, new BaseEventData(eventSystem), ExecuteEvents.submitHandler);
			}
		}
	}
	//================================================================================
}

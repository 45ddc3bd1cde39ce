using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using Engine.EventSystems;
using Engine.UI.Forms;

namespace Engine.UI
{
	//================================================================================
	// Менеджер форм.
	// Форма открывается по имени: экземпляр создаётся из префаба
	// Resources.Load(FormPath + "/" + префаб) один раз и дальше живёт в кеше
	// (закрытая форма лишь выключается; ClearPool удаляет закрытые).
	// Если на экземпляре нет компонента формы, добавляется нужный класс: T, а для
	// Activate(имя) - наследник Form, чья константа PrefabName равна имени префаба.
	// Открытые формы образуют стек в порядке открытия (TopForm - последняя).
	//
	// before - вызывается перед открытием (настройка формы вызывающим);
	// after  - после закрытия (форма ещё хранит Result), один раз.
	// Повторный Activate уже открытой формы не открывает её заново (OnActivate и
	// ActivateEvent не повторяются): форма поднимается наверх стека, before
	// вызывается снова (вызывающие настраивают возвращённый экземпляр при каждом
	// показе: ShowText/Show и пр.), after добавляется к AfterDeactivate.
	//
	// DeactivateWithDecorator закрывает форму с "декорацией": форма сразу
	// закрывается (стек, события, after), но её CanvasGroup плавно гаснет
	// (DecoratorDuration секунд, в Update) и объект выключается после этого.
	public class FormManager
	{
		public delegate void EventHandler(FormManager theManager, Form theForm);

		private class Closing
		{
			public Form Form;
			public CanvasGroup Group;
			public float Alpha;
			public float Time;
		}

		public static string FormPath = string.Empty;

		public const float DecoratorDuration = 0.3f;

		private readonly EventSystem mEventSystem;
		private readonly Dictionary<string, Form> mCache = new Dictionary<string, Form>();
		private readonly List<Form> mStack = new List<Form>();
		private readonly List<Closing> mClosing = new List<Closing>();
		private GameObject mFocusObject;

		private EventHandler mActivateEvent;
		private EventHandler mDeactivateEvent;

		private static Dictionary<string, Type> sFormTypes;

		//-------------------------------------------------
		public FormManager(EventSystem theEventSystem)
		{
			mEventSystem = theEventSystem;
		}

		//-------------------------------------------------
		public event EventHandler ActivateEvent
		{
			add
			{
				mActivateEvent -= value;
				mActivateEvent += value;
			}
			remove { mActivateEvent -= value; }
		}

		public event EventHandler DeactivateEvent
		{
			add
			{
				mDeactivateEvent -= value;
				mDeactivateEvent += value;
			}
			remove { mDeactivateEvent -= value; }
		}

		//-------------------------------------------------
		public EventSystem EventSystem
		{
			get { return mEventSystem != null ? mEventSystem : EventSystem.current; }
		}

		// Выбранный объект интерфейса (фокус геймпада)
		public GameObject FocusObject
		{
			get
			{
				EventSystem aEventSystem = EventSystem;
				return aEventSystem != null ? aEventSystem.currentSelectedGameObject : mFocusObject;
			}
			set
			{
				mFocusObject = value;

				EventSystem aEventSystem = EventSystem;
				if (aEventSystem != null)
				{
					aEventSystem.SetSelectedGameObject(value);
				}
			}
		}

		// Последняя открытая форма
		public GameObject TopForm
		{
			get { return mStack.Count > 0 ? mStack[mStack.Count - 1].gameObject : null; }
		}

		// Последняя открытая форма, кроме надписей поверх всего (Overlay)
		public GameObject TopNormalForm
		{
			get
			{
				Form aForm = FindTop(theForm => theForm.Type != FormType.Overlay);
				return aForm != null ? aForm.gameObject : null;
			}
		}

		// Последнее открытое окно (Dialog)
		public GameObject TopDialogForm
		{
			get
			{
				Form aForm = FindTop(theForm => theForm.Type == FormType.Dialog);
				return aForm != null ? aForm.gameObject : null;
			}
		}

		//-------------------------------------------------
		public Form Activate(string theName)
		{
			return ActivateForm(theName, theName, null, null, null);
		}

		public Form Activate(string theName, Form.EventHandler theBeforeActivate, Form.EventHandler theAfterDeactivate)
		{
			return ActivateForm(theName, theName, null, theBeforeActivate, theAfterDeactivate);
		}

		public T Activate<T>(string theName) where T : Form
		{
			return ActivateForm(theName, theName, typeof(T), null, null) as T;
		}

		public T Activate<T>(string theName, Form.EventHandler theBeforeActivate, Form.EventHandler theAfterDeactivate) where T : Form
		{
			return ActivateForm(theName, theName, typeof(T), theBeforeActivate, theAfterDeactivate) as T;
		}

		// theName - имя экземпляра (ключ кеша), thePrefabName - префаб
		public T Activate<T>(string theName, string thePrefabName, Form.EventHandler theBeforeActivate, Form.EventHandler theAfterDeactivate) where T : Form
		{
			return ActivateForm(theName, thePrefabName, typeof(T), theBeforeActivate, theAfterDeactivate) as T;
		}

		//-------------------------------------------------
		public void Deactivate(string theName)
		{
			Form aForm = FindTop(theForm => theForm.FormName == theName);
			if (aForm != null)
			{
				DeactivateForm(aForm, false);
			}
		}

		public void Deactivate(GameObject theObject)
		{
			Form aForm = FindOpenForm(theObject);
			if (aForm != null)
			{
				DeactivateForm(aForm, false);
			}
		}

		public void DeactivateWithDecorator(GameObject theObject)
		{
			Form aForm = FindOpenForm(theObject);
			if (aForm != null)
			{
				DeactivateForm(aForm, true);
			}
		}

		public void DeactivateAll()
		{
			while (mStack.Count > 0)
			{
				DeactivateForm(mStack[mStack.Count - 1], false);
			}
		}

		//-------------------------------------------------
		// Открытая форма типа T (верхняя из таких)
		public T Get<T>() where T : Form
		{
			for (int i = mStack.Count - 1; i >= 0; i--)
			{
				T aForm = mStack[i] as T;
				if (aForm != null)
				{
					return aForm;
				}
			}
			return null;
		}

		// Открытая форма, объект которой удовлетворяет условию (сверху вниз)
		public GameObject FindForm(Func<GameObject, bool> thePredicate)
		{
			Form aForm = FindTop(theForm => thePredicate(theForm.gameObject));
			return aForm != null ? aForm.gameObject : null;
		}

		// Открыта ли форма с этим именем
		public bool Contains(string theName)
		{
			return FindTop(theForm => theForm.FormName == theName) != null;
		}

		// Создан ли уже экземпляр формы (открытой или закрытой)
		public bool IsFormInCache(string theName)
		{
			return GetCachedForm(theName) != null;
		}

		// Удаляет закрытые формы из кеша
		public void ClearPool()
		{
			List<Form> aForms = new List<Form>(mCache.Values);
			foreach (Form aForm in aForms)
			{
				if (aForm == null || mStack.Contains(aForm)) continue;

				FinishClosing(aForm);
				mCache.Remove(aForm.FormName);
				aForm.Dispose();
				UnityEngine.Object.Destroy(aForm.gameObject);
			}
		}

		//-------------------------------------------------
		public void Update(float theDelta)
		{
			for (int i = mClosing.Count - 1; i >= 0; i--)
			{
				Closing aClosing = mClosing[i];
				aClosing.Time += theDelta;

				if (aClosing.Form == null || aClosing.Group == null)
				{
					mClosing.RemoveAt(i);
				}
				else if (aClosing.Time >= DecoratorDuration)
				{
					FinishClosing(aClosing.Form);
				}
				else
				{
					aClosing.Group.alpha = aClosing.Alpha * (1.0f - aClosing.Time / DecoratorDuration);
				}
			}
		}

		//-------------------------------------------------
		public static Camera CreateCamera(string thePrefabPath)
		{
			GameObject aObject = CreateInstance(thePrefabPath, "UICamera");
			if (aObject == null) return null;

			Camera aCamera = aObject.GetComponent<Camera>();
			return aCamera != null ? aCamera : aObject.AddComponent<Camera>();
		}

		// theCamera - камера интерфейса: должна быть создана раньше системы событий
		public static EventSystem CreateEventSystem(Camera theCamera, string thePrefabPath)
		{
			GameObject aObject = CreateInstance(thePrefabPath, "EventSystem");
			if (aObject == null) return null;

			EventSystem aEventSystem = aObject.GetComponent<EventSystem>();
			if (aEventSystem == null)
			{
				aEventSystem = aObject.AddComponent<EventSystem>();
			}
			if (aObject.GetComponent<BaseInputModule>() == null)
			{
				aObject.AddComponent<EngineInputModule>();
			}
			return aEventSystem;
		}

		//-------------------------------------------------
		internal void OnFormDestroyed(Form theForm)
		{
			mStack.Remove(theForm);
			mClosing.RemoveAll(theClosing => object.ReferenceEquals(theClosing.Form, theForm));

			Form aCached;
			if (mCache.TryGetValue(theForm.FormName, out aCached) && object.ReferenceEquals(aCached, theForm))
			{
				mCache.Remove(theForm.FormName);
			}
		}

		//-------------------------------------------------
		private Form ActivateForm(string theName, string thePrefabName, Type theType, Form.EventHandler theBeforeActivate, Form.EventHandler theAfterDeactivate)
		{
			if (string.IsNullOrEmpty(theName)) return null;

			Form aForm = GetCachedForm(theName);
			if (aForm != null && theType != null && !theType.IsInstanceOfType(aForm))
			{
				Debug.LogErrorFormat("FormManager: form '{0}' is {1}, not {2}", theName, aForm.GetType().Name, theType.Name);
				return null;
			}
			if (aForm == null)
			{
				aForm = CreateForm(theName, thePrefabName, theType);
				if (aForm == null) return null;
			}

			FinishClosing(aForm);

			if (mStack.Contains(aForm))
			{
				// Уже открыта: наверх стека, без повторного открытия
				mStack.Remove(aForm);
				mStack.Add(aForm);

				if (theBeforeActivate != null) theBeforeActivate(aForm);
				if (theAfterDeactivate != null) aForm.AfterDeactivate += theAfterDeactivate;

				UpdateFocus(aForm);
				return aForm;
			}

			if (aForm.Competing)
			{
				for (int i = mStack.Count - 1; i >= 0; i--)
				{
					if (i < mStack.Count && mStack[i].Competing)
					{
						DeactivateForm(mStack[i], false);
					}
				}
			}

			aForm.BeforeActivate();
			if (theBeforeActivate != null) theBeforeActivate(aForm);
			if (theAfterDeactivate != null) aForm.AfterDeactivate += theAfterDeactivate;

			mStack.Add(aForm);
			aForm.Activate();

			if (mActivateEvent != null) mActivateEvent(this, aForm);

			UpdateFocus(aForm);
			return aForm;
		}

		private void DeactivateForm(Form theForm, bool theDecorator)
		{
			if (!mStack.Remove(theForm)) return;

			theForm.Deactivate();

			CanvasGroup aGroup = theDecorator ? theForm.GetComponent<CanvasGroup>() : null;
			if (aGroup != null)
			{
				Closing aClosing = new Closing();
				aClosing.Form = theForm;
				aClosing.Group = aGroup;
				aClosing.Alpha = aGroup.alpha;
				mClosing.Add(aClosing);
			}
			else if (theForm.gameObject != null)
			{
				theForm.gameObject.SetActive(false);
			}

			if (mDeactivateEvent != null) mDeactivateEvent(this, theForm);

			theForm.RaiseAfterDeactivate();

			Form aTop = FindTop(theTopForm => theTopForm.Type != FormType.Overlay);
			FocusObject = aTop != null ? aTop.GetSelectableObject() : null;
		}

		private Form CreateForm(string theName, string thePrefabName, Type theType)
		{
			string aPath = string.IsNullOrEmpty(FormPath) ? thePrefabName : FormPath.TrimEnd('/') + "/" + thePrefabName;

			GameObject aPrefab = Resources.Load<GameObject>(aPath);
			if (aPrefab == null)
			{
				Debug.LogErrorFormat("FormManager: no form prefab '{0}'", aPath);
				return null;
			}

			GameObject aObject = UnityEngine.Object.Instantiate<GameObject>(aPrefab);
			aObject.name = theName;
			UnityEngine.Object.DontDestroyOnLoad(aObject);

			Form aForm = aObject.GetComponent<Form>();
			if (aForm == null || (theType != null && !theType.IsInstanceOfType(aForm)))
			{
				Type aType = theType;
				if (aType == null || aType.IsAbstract || aType == typeof(Form))
				{
					aType = FindFormType(thePrefabName);
					if (aType == null)
					{
						Debug.LogWarningFormat("FormManager: no form class for prefab '{0}', using Form", thePrefabName);
						aType = theType != null && !theType.IsAbstract ? theType : typeof(Form);
					}
				}
				aForm = (Form)aObject.AddComponent(aType);
			}

			aForm.Attach(this, theName);
			mCache[theName] = aForm;
			aForm.Expose();
			return aForm;
		}

		private Form GetCachedForm(string theName)
		{
			Form aForm;
			if (theName == null || !mCache.TryGetValue(theName, out aForm)) return null;

			if (aForm == null)
			{
				mCache.Remove(theName);
				return null;
			}
			return aForm;
		}

		private Form FindTop(Predicate<Form> thePredicate)
		{
			for (int i = mStack.Count - 1; i >= 0; i--)
			{
				Form aForm = mStack[i];
				if (aForm != null && thePredicate(aForm))
				{
					return aForm;
				}
			}
			return null;
		}

		// Открытая форма на этом объекте (на объекте может быть несколько компонентов Form)
		private Form FindOpenForm(GameObject theObject)
		{
			return theObject != null ? FindTop(theForm => theForm.gameObject == theObject) : null;
		}

		private void UpdateFocus(Form theForm)
		{
			if (theForm.Type != FormType.Overlay)
			{
				FocusObject = theForm.GetSelectableObject();
			}
		}

		private void FinishClosing(Form theForm)
		{
			for (int i = mClosing.Count - 1; i >= 0; i--)
			{
				Closing aClosing = mClosing[i];
				if (!object.ReferenceEquals(aClosing.Form, theForm)) continue;

				mClosing.RemoveAt(i);
				if (aClosing.Group != null)
				{
					aClosing.Group.alpha = aClosing.Alpha;
				}
				if (theForm != null && !mStack.Contains(theForm))
				{
					theForm.gameObject.SetActive(false);
				}
			}
		}

		private static GameObject CreateInstance(string thePrefabPath, string theName)
		{
			GameObject aPrefab = Resources.Load<GameObject>(thePrefabPath);
			if (aPrefab == null)
			{
				Debug.LogErrorFormat("FormManager: no prefab '{0}'", thePrefabPath);
				return null;
			}

			GameObject aObject = UnityEngine.Object.Instantiate<GameObject>(aPrefab);
			aObject.name = theName;
			UnityEngine.Object.DontDestroyOnLoad(aObject);
			return aObject;
		}

		// Наследник Form с константой PrefabName == thePrefabName (поиск по загруженным сборкам)
		private static Type FindFormType(string thePrefabName)
		{
			if (sFormTypes == null)
			{
				sFormTypes = new Dictionary<string, Type>();
				foreach (Assembly aAssembly in AppDomain.CurrentDomain.GetAssemblies())
				{
					Type[] aTypes;
					try
					{
						aTypes = aAssembly.GetTypes();
					}
					catch (ReflectionTypeLoadException anException)
					{
						aTypes = anException.Types;
					}

					foreach (Type aType in aTypes)
					{
						if (aType == null || aType.IsAbstract || !typeof(Form).IsAssignableFrom(aType)) continue;

						FieldInfo aField = aType.GetField("PrefabName", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.DeclaredOnly);
						string aName = aField != null ? aField.GetValue(null) as string : null;
						if (string.IsNullOrEmpty(aName)) continue;

						// Два класса на один префаб (Shop): берётся первый по полному имени
						Type anOther;
						if (!sFormTypes.TryGetValue(aName, out anOther) || string.CompareOrdinal(aType.FullName, anOther.FullName) < 0)
						{
							sFormTypes[aName] = aType;
						}
					}
				}
			}

			Type aResult;
			sFormTypes.TryGetValue(thePrefabName, out aResult);
			return aResult;
		}
	}
	//================================================================================
}

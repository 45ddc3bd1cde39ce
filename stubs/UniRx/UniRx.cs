// Stand-in for UniRx (Reactive Extensions for Unity) on top of System.Reactive: reactive properties, subjects, per-frame streams, UI streams and AddTo.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Reactive.Disposables;
using UnityEngine;
using UnityEngine.UI;

// Subscribe(Action<T>) for files that import UniRx: declared in the global namespace so that it is
// found before (and does not clash with) System.ObservableExtensions when `using System;` is present too.
public static class UniRxSubscribeExtensions
{
	public static IDisposable Subscribe<T>(this IObservable<T> theSource, Action<T> theOnNext)
	{
		return System.ObservableExtensions.Subscribe(theSource, theOnNext);
	}
}

namespace UniRx
{
	public sealed class Subject<T> : System.Reactive.Subjects.SubjectBase<T>
	{
		private readonly System.Reactive.Subjects.Subject<T> mSubject = new System.Reactive.Subjects.Subject<T>();

		public override bool HasObservers { get { return mSubject.HasObservers; } }
		public override bool IsDisposed { get { return mSubject.IsDisposed; } }

		public override void OnNext(T theValue) { mSubject.OnNext(theValue); }
		public override void OnError(Exception theError) { mSubject.OnError(theError); }
		public override void OnCompleted() { mSubject.OnCompleted(); }
		public override IDisposable Subscribe(IObserver<T> theObserver) { return mSubject.Subscribe(theObserver); }
		public override void Dispose() { mSubject.Dispose(); }
	}

	// Publishes its current value to each new subscriber, then every change of Value.
	public class ReactiveProperty<T> : IObservable<T>, IDisposable
	{
		private readonly System.Reactive.Subjects.Subject<T> mChanged = new System.Reactive.Subjects.Subject<T>();
		private T mValue;

		public ReactiveProperty()
		{
		}

		public ReactiveProperty(T theInitialValue)
		{
			mValue = theInitialValue;
		}

		public T Value
		{
			get { return mValue; }
			set
			{
				if (EqualityComparer<T>.Default.Equals(mValue, value))
					return;
				SetValueAndForceNotify(value);
			}
		}

		public void SetValueAndForceNotify(T theValue)
		{
			mValue = theValue;
			mChanged.OnNext(theValue);
		}

		public IDisposable Subscribe(IObserver<T> theObserver)
		{
			theObserver.OnNext(mValue);
			return mChanged.Subscribe(theObserver);
		}

		public void Dispose()
		{
			mChanged.OnCompleted();
			mChanged.Dispose();
		}

		public override string ToString()
		{
			return mValue == null ? "(null)" : mValue.ToString();
		}
	}

	public class ReactiveCollection<T> : Collection<T>
	{
	}

	public static class Observable
	{
		// Ticks once per stand-in frame (from the Update of a hidden object kept across scenes), counting from 0.
		public static IObservable<long> EveryUpdate()
		{
			return System.Reactive.Linq.Observable.Create<long>(theObserver =>
			{
				long aCount = 0;
				return MainThreadDispatcher.Updates.Subscribe(theFrame => theObserver.OnNext(aCount++));
			});
		}

		public static IObservable<T> Where<T>(this IObservable<T> theSource, Func<T, bool> thePredicate)
		{
			return System.Reactive.Linq.Observable.Where(theSource, thePredicate);
		}
	}

	internal sealed class MainThreadDispatcher : MonoBehaviour
	{
		private static readonly System.Reactive.Subjects.Subject<int> sUpdates = new System.Reactive.Subjects.Subject<int>();
		private static MainThreadDispatcher sInstance;

		public static IObservable<int> Updates
		{
			get
			{
				if (!sInstance)
				{
					GameObject aObject = new GameObject("MainThreadDispatcher");
					sInstance = aObject.AddComponent<MainThreadDispatcher>();
					UnityEngine.Object.DontDestroyOnLoad(aObject);
				}
				return sUpdates;
			}
		}

		private void Update()
		{
			sUpdates.OnNext(Time.frameCount);
		}
	}

	// Disposes what was added to it when its GameObject is destroyed.
	internal sealed class ObservableDestroyTrigger : MonoBehaviour
	{
		private readonly CompositeDisposable mDisposables = new CompositeDisposable();

		public void Add(IDisposable theDisposable)
		{
			mDisposables.Add(theDisposable);
		}

		private void OnDestroy()
		{
			mDisposables.Dispose();
		}
	}

	public static class DisposableExtensions
	{
		public static T AddTo<T>(this T theDisposable, GameObject theGameObject) where T : IDisposable
		{
			if (theDisposable == null)
				throw new ArgumentNullException("theDisposable");
			if (!theGameObject)
			{
				theDisposable.Dispose();
				return theDisposable;
			}
			ObservableDestroyTrigger aTrigger = theGameObject.GetComponent<ObservableDestroyTrigger>();
			if (aTrigger == null)
				aTrigger = theGameObject.AddComponent<ObservableDestroyTrigger>();
			aTrigger.Add(theDisposable);
			return theDisposable;
		}

		public static T AddTo<T>(this T theDisposable, Component theComponent) where T : IDisposable
		{
			return AddTo(theDisposable, theComponent ? theComponent.gameObject : null);
		}
	}

	public static class ObserveExtensions
	{
		// Publishes the selected value at once and then on every frame it differs; a destroyed Unity object ends the stream.
		public static IObservable<TProperty> ObserveEveryValueChanged<TSource, TProperty>(this TSource theSource, Func<TSource, TProperty> thePropertySelector) where TSource : class
		{
			return System.Reactive.Linq.Observable.Create<TProperty>(theObserver =>
			{
				UnityEngine.Object aUnityObject = theSource as UnityEngine.Object;
				bool aFirst = true;
				TProperty aLast = default(TProperty);
				SerialDisposable aSubscription = new SerialDisposable();
				Action aCheck = () =>
				{
					if (!ReferenceEquals(aUnityObject, null) && !aUnityObject)
					{
						aSubscription.Dispose();
						theObserver.OnCompleted();
						return;
					}
					TProperty aCurrent = thePropertySelector(theSource);
					if (aFirst || !EqualityComparer<TProperty>.Default.Equals(aCurrent, aLast))
					{
						aFirst = false;
						aLast = aCurrent;
						theObserver.OnNext(aCurrent);
					}
				};
				aCheck();
				if (!aSubscription.IsDisposed)
					aSubscription.Disposable = MainThreadDispatcher.Updates.Subscribe(theFrame => aCheck());
				return aSubscription;
			});
		}
	}

	public static class UnityUIComponentExtensions
	{
		public static IObservable<System.Reactive.Unit> OnClickAsObservable(this Button theButton)
		{
			return System.Reactive.Linq.Observable.Create<System.Reactive.Unit>(theObserver =>
			{
				UnityEngine.Events.UnityAction aHandler = () => theObserver.OnNext(System.Reactive.Unit.Default);
				theButton.onClick.AddListener(aHandler);
				return Disposable.Create(() => theButton.onClick.RemoveListener(aHandler));
			});
		}

		// Publishes the current text first, then each change.
		public static IObservable<string> OnValueChangedAsObservable(this InputField theInputField)
		{
			return System.Reactive.Linq.Observable.Create<string>(theObserver =>
			{
				theObserver.OnNext(theInputField.text);
				UnityEngine.Events.UnityAction<string> aHandler = theValue => theObserver.OnNext(theValue);
				theInputField.onValueChanged.AddListener(aHandler);
				return Disposable.Create(() => theInputField.onValueChanged.RemoveListener(aHandler));
			});
		}

		// Publishes the current value first, then each change.
		public static IObservable<int> OnValueChangedAsObservable(this Dropdown theDropdown)
		{
			return System.Reactive.Linq.Observable.Create<int>(theObserver =>
			{
				theObserver.OnNext(theDropdown.value);
				UnityEngine.Events.UnityAction<int> aHandler = theValue => theObserver.OnNext(theValue);
				theDropdown.onValueChanged.AddListener(aHandler);
				return Disposable.Create(() => theDropdown.onValueChanged.RemoveListener(aHandler));
			});
		}
	}
}

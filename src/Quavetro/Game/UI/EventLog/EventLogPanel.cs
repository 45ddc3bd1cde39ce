using System.Collections.Generic;
using UnityEngine;
using Engine.Attributes;
using Engine.Common;
using Engine.Components;
using Quavetro.Game.Journals;
using Quavetro.Game.UI.Game;
using Player = Quavetro.Game.Players.Player;
using TagHandler = Engine.Common.TagProccessor.TagHandler;

namespace Quavetro.Game.UI.EventLog
{
	//================================================================================
	// Журнал событий игры на экране игрока: сообщения выезжают строками (вид -
	// копия шаблона Message View) и через время прячутся. Одинаковое сообщение
	// подряд не повторяется, если вызывающий не просит об этом.
	// Предупреждение об Орде показывает время до её прихода и отсчитывает его
	// каждую секунду, пока сообщение на экране.
	// UpdateUltimatumTime переносит время ультиматума команды (или игрока),
	// пришедшее с сервера, в запись журнала.
	public class EventLogPanel : StateComponent
	{
		public const string HordeTimeTag = "HordeTime";

		[SerializeField]
		[FieldName("Message View")]
		private GameLogMessageView mMessageView;

		[SerializeField]
		[FieldName("Horde Message Id")]
		private string mHordeMessageId = "ORDA_WARNING";

		private Player mPlayer;
		private GameLogMessageView mLastMessage;
		private GameLogMessageView mHordeMessage;
		private float mHordeTime;

		private readonly List<GameObject> mMessagePool = new List<GameObject>();
		private readonly TimeQuant mTimeQuant = new TimeQuant(1.0f, true);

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
		public void ShowInfoMessageById(string theTextId, TagHandler theTagHandler = null, bool theCanRepeat = false)
		{
			if (!theCanRepeat && mLastMessage != null && mLastMessage.MessageTextId == theTextId) return;

			GameLogMessageView aView = AllocateMessageView(theTagHandler);
			if (aView == null) return;

			aView.MessageTextId = theTextId;
			aView.Show();
			mLastMessage = aView;
		}

		// Предупреждение: Орда придёт через theSeconds секунд
		public void ShowHordeMessage(int theSeconds)
		{
			mHordeTime = Mathf.Max(0, theSeconds);

			if (mHordeMessage == null)
			{
				mHordeMessage = AllocateMessageView(EvalHordeTag);
				if (mHordeMessage == null) return;
			}

			mHordeMessage.MessageTextId = mHordeMessageId;
			mHordeMessage.Show();
			mLastMessage = mHordeMessage;
		}

		// Время ультиматума (записи журнала) с сервера
		public void UpdateUltimatumTime(uint theRecordId, int theTime)
		{
			if (mPlayer == null) return;

			Record aRecord = FindRecord(mPlayer.Team != null ? mPlayer.Team.Journal : null, theRecordId);
			if (aRecord == null)
			{
				aRecord = FindRecord(mPlayer.Journal, theRecordId);
			}
			if (aRecord != null)
			{
				aRecord.Time = theTime;
			}
		}

		//-------------------------------------------------
		protected override void OnExpose()
		{
			base.OnExpose();

			mTimeQuant.QuantEvent += OnQuant;
			mTimeQuant.Start();

			if (mMessageView != null && mMessageView.gameObject.activeSelf)
			{
				// Шаблон только копируется
				mMessageView.gameObject.SetActive(false);
			}
		}

		protected override void OnDispose()
		{
			mTimeQuant.QuantEvent -= OnQuant;
			mTimeQuant.Stop();

			mPlayer = null;
			mLastMessage = null;
			mHordeMessage = null;

			base.OnDispose();
		}

		protected override void Update()
		{
			base.Update();
			mTimeQuant.Update(Time.deltaTime);
		}

		//-------------------------------------------------
		private GameLogMessageView AllocateMessageView(TagHandler theTagHandler)
		{
			GameObject aObject = null;
			while (aObject == null && mMessagePool.Count > 0)
			{
				int aLast = mMessagePool.Count - 1;
				aObject = mMessagePool[aLast];
				mMessagePool.RemoveAt(aLast);
			}
			if (aObject == null && mMessageView != null)
			{
				aObject = Instantiate(mMessageView.gameObject, mMessageView.transform.parent);
			}

			GameLogMessageView aView = aObject != null ? aObject.GetComponent<GameLogMessageView>() : null;
			if (aView == null) return null;

			aView.Expose();

			// Новое сообщение - сразу после шаблона, то есть первым в списке
			int aIndex = mMessageView != null ? mMessageView.transform.GetSiblingIndex() : -1;
			aObject.transform.SetSiblingIndex(aIndex + 1);

			aView.TagHandler = theTagHandler;
			aView.HiddenEvent += OnMessageHidden;
			return aView;
		}

		private void OnMessageHidden(GameLogMessageView theView)
		{
			if (object.ReferenceEquals(mLastMessage, theView)) mLastMessage = null;
			if (object.ReferenceEquals(mHordeMessage, theView)) mHordeMessage = null;

			if (theView == null) return;

			theView.Dispose();
			mMessagePool.Add(theView.gameObject);
		}

		private void OnQuant(float theDelta)
		{
			if (mHordeMessage == null || mHordeTime <= 0.0f) return;

			mHordeTime = Mathf.Max(0.0f, mHordeTime - theDelta);

			// Перерисовка текста с новым временем
			mHordeMessage.MessageTextId = mHordeMessageId;
		}

		private bool EvalHordeTag(string theTag, out string theText)
		{
			if (theTag == HordeTimeTag)
			{
				int aSeconds = (int)System.Math.Ceiling(mHordeTime);
				theText = string.Format("{0:00}:{1:00}", aSeconds / 60, aSeconds % 60);
				return true;
			}

			theText = string.Empty;
			return false;
		}

		private static Record FindRecord(Journal theJournal, uint theRecordId)
		{
			return theJournal != null ? theJournal.Get(theRecordId) : null;
		}
	}
	//================================================================================
}

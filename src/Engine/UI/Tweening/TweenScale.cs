using UnityEngine;
using Engine.Attributes;

namespace Engine.UI.Tweening
{
	//================================================================================
	// Твин масштаба: при включении объекта масштаб плавно (SmoothStep) меняется
	// от From до To за Duration секунд реального времени; PingPong - туда и
	// обратно без конца.
	[AddComponentMenu("UI/Tween/Tween Scale")]
	public class TweenScale : MonoBehaviour
	{
		[SerializeField]
		[FieldName("From")]
		protected Vector3 mFrom = Vector3.one;

		[SerializeField]
		[FieldName("To")]
		protected Vector3 mTo = Vector3.one;

		[SerializeField]
		[FieldName("Duration")]
		protected float mDuration = 0.3f;

		[SerializeField]
		[FieldName("Ping Pong")]
		protected bool mPingPong;

		protected float mTime;

		//-------------------------------------------------
		protected virtual void OnEnable()
		{
			mTime = 0.0f;
			transform.localScale = mFrom;
		}

		protected virtual void Update()
		{
			if (mDuration <= 0.0f)
			{
				transform.localScale = mTo;
				return;
			}

			mTime += Time.unscaledDeltaTime;

			float aRatio = mTime / mDuration;
			if (mPingPong)
			{
				aRatio = aRatio % 2.0f;
				if (aRatio > 1.0f) aRatio = 2.0f - aRatio;
			}
			else
			{
				aRatio = Mathf.Clamp01(aRatio);
			}

			transform.localScale = Vector3.Lerp(mFrom, mTo, aRatio * aRatio * (3.0f - 2.0f * aRatio));
		}
	}
	//================================================================================
}

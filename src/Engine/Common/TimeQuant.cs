namespace Engine.Common
{
	//================================================================================
	// Квантователь времени: накапливает время в Update и раз в Period вызывает
	// QuantEvent с временем, прошедшим с прошлого кванта.
	public class TimeQuant : IResettable
	{
		public delegate void QuantHandler(float theDelta);

		public event QuantHandler QuantEvent;

		private float mPeriod = 1.0f;
		private float mTime;
		private bool mRun;

		//-------------------------------------------------
		public TimeQuant()
		{
		}

		public TimeQuant(float thePeriod, bool theRun)
		{
			mPeriod = thePeriod;
			mRun = theRun;
		}

		//-------------------------------------------------
		public float Period
		{
			get { return mPeriod; }
			set { mPeriod = value; }
		}

		//-------------------------------------------------
		// Подготовка к использованию: отсчёт начинается заново
		public void Expose()
		{
			mTime = 0.0f;
		}

		// Освобождение: отсчёт сбрасывается, подписчики отключаются
		public void Dispose()
		{
			mTime = 0.0f;
			QuantEvent = null;
		}

		//-------------------------------------------------
		public void Start()
		{
			mRun = true;
		}

		public void Stop()
		{
			mRun = false;
		}

		//-------------------------------------------------
		public void Update(float theDelta)
		{
			if (!mRun) return;

			mTime += theDelta;
			if (mTime < mPeriod) return;

			float aDelta = mTime;
			mTime = 0.0f;

			if (QuantEvent != null)
			{
				QuantEvent(aDelta);
			}
		}
	}
	//================================================================================
}

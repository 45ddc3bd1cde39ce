/*
 * Drives a loading indicator by lowering the material's _Cutoff value from 1 to 0 over a given
 * time. StartTime runs Run as a coroutine. StopTime makes the next frame of Run call onStop, reset
 * the cutoff and skip onEnd.
 */
namespace Quavetro.Game
{
	using UnityEngine;
	using System.Collections;
    using Quavetro.Game.Base;

    /// <summary>
    /// Управляет индикатором загрузки
    /// </summary>
    public class LoadingBar : MonoBehaviour
	{
        #region Fields

        //! Действие при старте
        public SimpleAction onStart;
        //! Действие при завершении
        public SimpleAction onEnd;
        //! Действие при прерывании
        public SimpleAction onStop;
        //! Работа
        public bool isRun = false;
        private bool isEnable = false;
        #endregion
        // Use this for initialization
        void Awake ()
		{
			// Sets _Cutoff to 1, the value Run counts down from.
			GetComponent<Renderer>().material.shader =	Shader.Find ("Unlit/TransparentCutoutQuavetro");
			GetComponent<Renderer> ().material.SetFloat ("_Cutoff", 1.0f);
		
		}

//        /// <summary>
//        /// Запуск в виде корутины
//        /// </summary>
		public void StartTime(float theDuration)
        {
			StartCoroutine(Run(theDuration));
		}

//        /// <summary>
//        /// Остановка индикатора на загрузки
//        /// </summary>
		public void StopTime()
        {
            isEnable = false;
		}

        IEnumerator Run(float theDuration)
        {

            isEnable = true;

            if (onStart != null)
				onStart();

			isRun = true;

			// Example: a 2 s duration gives a speed of 0.5 per second, so after 1 s _Cutoff is 0.5
			// and after 2 s the loop ends.
			float aRatioSpeed = 1.0f/theDuration;

			float aRatio = 0.0f;
			while (aRatio < 1.0f)
            {
				if( !isEnable )
                {
                    if (onStop != null)
                        onStop();
                    break;
				}


				aRatio += Time.deltaTime * aRatioSpeed;

                var aRend = this.GetComponent<Renderer>();
                aRend.material.SetFloat ("_Cutoff", Mathf.Max(0.0f, 1.0f - aRatio));

                yield return null;
            }

			GetComponent<Renderer> ().material.SetFloat ("_Cutoff", 1.0f);

            isRun = false;
            
            // onEnd fires only if StopTime was not called; isEnable stays true after a normal
            // finish.
            if (isEnable && onEnd != null)
                onEnd();
        }
    }
}

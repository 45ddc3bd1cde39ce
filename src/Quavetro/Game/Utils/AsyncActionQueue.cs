/*
 * Runs queued coroutine steps one after another on this component, then calls an optional
 * completion callback, clears the queue and destroys its own GameObject. Steps come in through Add
 * as coroutines, or through AddVoidFunc and AddBoolFunc, which wrap a delegate in a step that
 * calls it and then waits for the end of the frame. The isRun flag stops StartQueue from launching
 * a second run until Reset clears it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Quavetro.Game.Utils 
{
    public class AsyncActionQueue : MonoBehaviour
    {
        public delegate bool BoolFunc();
        public delegate void VoidFunc();

        private bool isRun;
        private List<IEnumerator> queue = new List<IEnumerator>();

        public void Add(IEnumerator step)
        {
            queue.Add(step);
        }

        public void Reset()
        {
            queue.Clear();
            isRun = false;
        }

        public void AddVoidFunc(VoidFunc stepFunc)
        {
            queue.Add(AsyncVoidFunc(stepFunc));
        }

        public void AddBoolFunc(BoolFunc stepFunc)
        {
            queue.Add(AsyncBoolFunc(stepFunc));
        }

        public static IEnumerator AsyncVoidFunc(VoidFunc theFunc)
        {
            theFunc();
            yield return new WaitForEndOfFrame();
        }

        public static IEnumerator AsyncBoolFunc(BoolFunc theFunc)
        {
            // The returned bool is not used, so this step runs just like AsyncVoidFunc.
            theFunc();
            yield return new WaitForEndOfFrame();
        }

        public void StartQueue(global::Quavetro.Game.Base.SimpleAction onCreate = null)
        {
            if (!isRun)
            {
                StartCoroutine(GetQueue(onCreate));
            }
        }

        private IEnumerator GetQueue(global::Quavetro.Game.Base.SimpleAction theComplete = null)
        {
            isRun = true;
            // Count is read on every pass, so steps added while the queue runs are still run.
            for (int i = 0; i < queue.Count; i++)
            {
                // Waiting on the nested coroutine holds back the next step until this one ends.
                yield return StartCoroutine(queue[i]);
            }

            if (theComplete != null) theComplete();
            queue.Clear();

            // Destroying the host object makes each queue single-use.
            Destroy(gameObject);

            yield return null;
        }
    }
}

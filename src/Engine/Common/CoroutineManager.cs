/*
 * Runs IEnumerator coroutines by hand: each Update call steps every registered coroutine once, and
 * finished ones are removed. When a coroutine's Current is itself an IEnumerator, that inner one
 * is stepped first. Coroutines sit in a linked list. Removed nodes go into a pool for reuse by
 * later Start calls, so a node object can come back holding a different coroutine.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Engine.Common
{
    //================================================================================
    // Управление корутинами
    public class CoroutineManager
    {
        //================================================================================
        // Динамически ресайзируемый список выполнемых корутин
        private readonly LinkedList<IEnumerator> mCoroutines = new LinkedList<IEnumerator>();

        // Пул хранения неиспользуемых узлов списка
        private readonly LinkedList<IEnumerator> mNodePool = new LinkedList<IEnumerator>();

        //================================================================================
        public CoroutineManager()
        {
        }

        //================================================================================
        private LinkedListNode<IEnumerator> AllocateNode()
        {
            // A pooled node is reused when one exists; otherwise a fresh detached node is created.
            if (mNodePool.Count > 0)
            {
                LinkedListNode<IEnumerator> aNode = mNodePool.Last;
                mNodePool.Remove(aNode);
                return aNode;
            }
            else
            {
                return new LinkedListNode<IEnumerator>(null);
            }
        }

        private bool FreeNode(LinkedListNode<IEnumerator> theNode)
        {
            // A node still attached to a list is not pooled, and false is returned.
            if (theNode.List != null) return false;

            mNodePool.AddLast(theNode);
            return true;
        }

        //================================================================================
        public void Start(IEnumerator theCoroutine)
        {
            LinkedListNode<IEnumerator> aNode = AllocateNode();
            aNode.Value = theCoroutine;
            mCoroutines.AddLast(aNode);
        }

        //================================================================================
        // Однократная остановка корутины
        // Если корутина является повторяющейся, то мы не сможем связать последующие её
        // пуски, поэтому этот метод имеет смысл использовать только для корутин
        // допускающих запуск только в "одном экземпляре"
        public bool Stop(IEnumerator theCoroutine)
        {
            // Find returns the first node whose value equals the coroutine, so if it was started
            // more than once, only the earliest entry is stopped.
            var aNode = mCoroutines.Find(theCoroutine);
            if (aNode == null) return false;
            return Stop(aNode);
        }

        public bool Stop(LinkedListNode<IEnumerator> theNode)
        {
            // Rejects nodes that belong to another list or to no list, so a node already stopped
            // cannot be stopped or pooled twice.
            if (!Object.ReferenceEquals(theNode.List, mCoroutines)) return false;
            mCoroutines.Remove(theNode);
            FreeNode(theNode);
            return true;
        }

        //================================================================================
        // Остановка всех корутин
        public void StopAll()
        {
            LinkedListNode<IEnumerator> aNode = mCoroutines.First;
            while (aNode != null)
            {
                // The next node is saved before Stop, because Stop detaches the node and its Next
                // is lost.
                LinkedListNode<IEnumerator> aNodeNext = aNode;
                aNode = aNode.Next;
                Stop(aNodeNext);
            }
        }

        //================================================================================
        public void Update(float theDelta)
        {
            LinkedListNode<IEnumerator> aNode = mCoroutines.First;
            while (aNode != null)
            {
                LinkedListNode<IEnumerator> aNodeNext = aNode;
                aNode = aNode.Next;

                IEnumerator aCoroutine = aNodeNext.Value;
                // Stepping a coroutine may call Start or Stop on this manager, which changes the
                // list during this pass.
                bool aAlive = Update(aCoroutine);
                // The node counts as still active only if it is in this list and still holds the
                // same coroutine; a stopped node can be reused by Start with a new value.
                bool aInList = Object.ReferenceEquals(aNodeNext.List, mCoroutines) && aNodeNext.Value == aCoroutine;
                // If the saved next node was stopped during the step, continue from the current
                // node's new Next. If the current node was also removed, end this pass.
                if (aNode != null && !Object.ReferenceEquals(aNode.List, mCoroutines))
                {
                    aNode = aInList ? aNodeNext.Next : null;
                }

                // Only coroutines that have finished and are still registered are stopped here.
                if (!aAlive && aInList)
                {
                    Stop(aNodeNext);
                }
            }
        }

        private bool Update(IEnumerator theEnumerator)
        {
            // A nested enumerator, such as a yielded sub-coroutine or WaitForSecondsRealtime, is
            // stepped recursively. While it reports true, the outer coroutine does not advance.
            IEnumerator aSubEnumerator = theEnumerator.Current as IEnumerator;
            if (aSubEnumerator != null)
            {
                if (Update(aSubEnumerator)) return true;
            }

            return theEnumerator.MoveNext();
        }

        //================================================================================
        // Запуск корутины действия
        public IEnumerator StartAction(System.Action theAction)
        {
            // The enumerator is returned so the caller can pass it to Stop later.
            IEnumerator aIEnumerator = AsyncAction(theAction);
            Start(aIEnumerator);
            return aIEnumerator;
        }

        // Запуск корутины отложенного действия
        public IEnumerator StartAction(System.Action theAction, float theDelay)
        {
            IEnumerator aIEnumerator = AsyncAction(theAction, theDelay);
            Start(aIEnumerator);
            return aIEnumerator;
        }

        //================================================================================
        // Карутины

        // Simple coroutine
        public static IEnumerator AsyncAction(System.Action theAction)
        {
            // Iterator bodies are deferred, so the action runs on the first Update after
            // StartAction, not at the call itself.
            theAction();
            yield break;
        }

        // Delayed/waiting coroutine
        public static IEnumerator AsyncAction(System.Action theAction, float theDelay)
        {
            // Waits in unscaled real time, so Time.timeScale does not affect the delay.
            yield return new WaitForSecondsRealtime(theDelay);
            theAction();
            yield break;
        }
    }
    //================================================================================
}

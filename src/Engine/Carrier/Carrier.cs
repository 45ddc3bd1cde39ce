/*
 * Runs a drag-and-drop of item stacks between UI objects on top of Unity's EventSystem. Each
 * Update first reads input actions to choose Take, Drop, Append or Cancel, then moves a carrier
 * object to the pointer and retargets the receiver, sending it Leave, Enter and Filter events.
 * Take asks the selected object to fill a pooled CarrierEventData, and StartTransfer stores it and
 * shows the carrier prefab. Drop asks the receiver's filter, then either moves a portion of the
 * stack or swaps stacks with the receiver. StopTransfer sends Leave to the receiver and returns
 * the data to the pool, and all of these steps share mRun, mCurrentEventData, mSourceObject and
 * mReceiverObject.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using TMPro;
using Engine.Geom2d;

namespace Engine.Carrier
{
    //================================================================================
    /* 
     * Система перемещения предметов.
     * Желательно иметь ОДИН менеджер на сцену.
     * Порядок действий:
     * 1) Получаем событие take. За это отвечает клавиша.
     * 2) В источнике (ВходHandler) ловим ивент Take. Сначала проверяем не убран ли
     * объект (компонент с которого поймали ивент), не бежим ли мы под баффом или хер пойми чем,
     * если всё ок ставим в EventData состояние взаимодействия и ссылку на перемещаемый объект.
     * 3) Объект следует за указателем мыши. Игрок или ничего не делает, идет дальше или отпускает
     * объект выбрав конечный пункт (жмак) или отменяет перемещение (escape).
     * 4) В источнике (ВходHandler) ловим события Cancel - отменяем, или Drop - фильтруем.
     * 5) В целевой (выходной HANDLER) ловим событие Drop - удаляем из источника или обмениваем объекты.
     */
    public class Manager
    {
        //================================================================================
        public delegate void EventHandler(Manager theManager);

        /// <summary>
        /// How much of the carried stack one operation moves. DropPortion maps One to 1, Half to
        /// half the count rounded down with a minimum of 1, and All to the whole count.
        /// </summary>
        public enum Portion
        {
            One = 0,
            Half = 1,
            All = 2,
        }
        //================================================================================

        protected bool mRun;
        /// <summary>
        /// Start sets this to false. Update sets it back to true only when it sees mRun already
        /// false at the top of a frame, so after a Stop inside ProccessActions, Inactive stays
        /// false until the next Update.
        /// </summary>
        protected bool mInactive = true;
        /// <summary>
        /// Resources path that CreateCarrierObject loads. If it is empty or nothing is found, no
        /// carrier object exists and a transfer still runs without any visual.
        /// </summary>
        protected string mCarrierPrefabPath = string.Empty;
        protected GameObject mCarrierObject;
        protected Camera mCamera;

        /// <summary>
        /// Queried by action name each frame. When it is null, ProccessActions returns at once and
        /// no input reaches the manager.
        /// </summary>
        protected Input.IInputModule mInputModule;

        /// <summary>
        /// mReceiverObject gets Filter, Drop, Enter and Leave and is where a drop lands.
        /// mSourceObject is the stack's origin and gets Cancel. mSelectedObject is the last
        /// EventSystem selection seen, kept only to notice when the selection changes.
        /// </summary>
        protected GameObject mReceiverObject;
        protected GameObject mSourceObject;
        protected GameObject mSelectedObject;

        /// <summary>
        /// Non-null only between StartTransfer and StopTransfer. The Item property reads the
        /// carried item from it.
        /// </summary>
        protected CarrierEventData mCurrentEventData;

        /// <summary>
        /// Event data is reused across transfers. AllocateEventData pops from this stack and
        /// FreeEventData pushes onto it.
        /// </summary>
        protected Stack<CarrierEventData> mEventDataPool = new Stack<CarrierEventData>();

        /// <summary>
        /// Action names sent to the input module. An empty TakeDropAction turns off all input
        /// handling in ProccessActions.
        /// </summary>
        public string TakeDropAction = "TakeAndDrop";
        public string MouseAction = "Mouse0";
        public string CancelAction = "UICancel";

        public string TakeOneAction = "TakeOne";
        public string TakeHalfAction = "TakeHalf";

        public string PutOneAction = "PutOne";
        public string PutHalfAction = "PutHalf";

        /// <summary>
        /// These Mouse actions are read with GetButton, which checks whether they are held. They
        /// act as modifiers to a MouseAction press, while the TakeOne and PutOne style actions are
        /// read only on the frame they are pressed.
        /// </summary>
        public string MouseTakeOneAction = "MouseTakeOne";
        public string MouseTakeHalfAction = "MouseTakeHalf";
        public string MousePutOneAction = "MousePutOne";
        public string MousePutHalfAction = "MousePutHalf";

        /// <summary>
        /// Last pointer position in screen pixels. UpdatePosition recomputes the world position and
        /// the hovered receiver only when the pointer position changes.
        /// </summary>
        protected Vector2i mPointerPosition = Vector2i.Zero;
        

        public Manager(Camera theCamera, Input.IInputModule theInputModule)
        {
            mCamera = theCamera;
            mInputModule = theInputModule;
        }

        public bool Inactive { get { return mInactive; } }

        public Vector2 Position
        {
            get
            {
                return mCarrierObject != null ? (Vector2)mCarrierObject.transform.position : Vector2.zero;
            }
            set
            {
                if (mCarrierObject != null) mCarrierObject.transform.position = value;
            }
        }

        public string CarrrierPrefabPath
        {
            get { return mCarrierPrefabPath; }
            set { mCarrierPrefabPath = value; }
        }

        /// <summary>
        /// Null when no transfer is running.
        /// </summary>
        public object Item { get { return mCurrentEventData != null ? mCurrentEventData.Item : null; } }

        // -------------------------------------------------------------------------------
        public event EventHandler TakeEvent
        {
            add
            {
                // Removing before adding keeps each handler subscribed at most once, so
                // subscribing twice does not make it fire twice.
                mTakeEvent -= value;
                mTakeEvent += value;
            }
            remove { mTakeEvent -= value; }
        }

        public event EventHandler CancelEvent
        {
            add
            {
                mCancelEvent -= value;
                mCancelEvent += value;
            }
            remove { mCancelEvent -= value; }
        }

        public event EventHandler DropEvent
        {
            add
            {
                mDropEvent -= value;
                mDropEvent += value;
            }
            remove { mDropEvent -= value; }
        }

        protected EventHandler mTakeEvent;
        protected EventHandler mCancelEvent;
        protected EventHandler mDropEvent;

        // -------------------------------------------------------------------------------
        public void Dispose()
        {
            // Destroys the instantiated carrier, so CreateCarrierObject would load the prefab
            // again. The camera is cleared, which makes UpdatePosition return early from then on.
            if (mCarrierObject != null)
            {
                GameObject.Destroy(mCarrierObject);
                mCarrierObject = null;
            }

            mCamera = null;
        }

        // -------------------------------------------------------------------------------
        public void Update(float theDelta)
        {
            // Flags inactive one frame after the transfer ended. See mInactive.
            if (!mRun && !mInactive)
            {
                this.mInactive = true;
            }

            // Input is handled before positioning, so a transfer that starts this frame is placed
            // in the same frame.
            ProccessActions();

            UpdatePosition();
        }

        // -------------------------------------------------------------------------------
        protected void UpdatePosition()
        {
            // Needs a camera and a running transfer with data. Otherwise neither hover nor
            // selection tracking runs.
            if (mCamera == null || !mRun || mCurrentEventData == null) return;

            var aPointerPosition = (Vector2i)UnityEngine.Input.mousePosition;

            // Runs only when the pointer moves. It converts the pointer to world space and
            // searches the hovered objects for a receiver.
            if (mPointerPosition != aPointerPosition)
            {
                mPointerPosition = aPointerPosition;
                this.Position = mCamera.ScreenToWorldPoint((Vector3)mPointerPosition);

                var aEventSystem = EventSystem.current;
                if (aEventSystem != null)
                {
                    // Hover tracking needs the engine's own input module, which exposes
                    // HoveredGameObjects. With any other module only the selection tracking below
                    // can change the receiver.
                    var aCutsomInputModule = aEventSystem.currentInputModule as Engine.EventSystems.EngineInputModule;
                    if (aCutsomInputModule != null)
                    {
                        GameObject aCurrentRoot = null;

                        var aHoveredObjects = aCutsomInputModule.HoveredGameObjects;
                        if (aHoveredObjects != null)
                        {
                            // The first hovered object that can handle ICarrierFilter becomes the
                            // receiver, so the order of the list decides between overlapping
                            // targets. If none qualifies, the receiver becomes null.
                            foreach (var aObject in aHoveredObjects)
                            {
                                if (ExecuteEvents.CanHandleEvent<ICarrierFilter>(aObject))
                                {
                                    aCurrentRoot = aObject;
                                    break;
                                }
                            }
                        }

                        // When the target changes, Leave goes to the old receiver before Enter and
                        // then Filter go to the new one. The filter lets the new receiver set the
                        // Drop, Swap and Append flags for the current stack.
                        if (mReceiverObject != aCurrentRoot)
                        {
                            if (mReceiverObject != null) ExecuteEvents.Execute<ICarrierLeave>(mReceiverObject, mCurrentEventData, sCarrierLeave);

                            mReceiverObject = aCurrentRoot;

                            if (mReceiverObject != null)
                            {
                                ExecuteEvents.Execute<ICarrierEnter>(mReceiverObject, mCurrentEventData, sCarrierEnter);
                                ExecuteEvents.Execute<ICarrierFilter>(mReceiverObject, mCurrentEventData, sCarrierFilter);
                            }
                        }
                    }
                }
            }

            if (EventSystem.current != null)
            {
                // Keyboard or gamepad navigation also retargets the receiver when the selection
                // changes. Here the selected object must handle ICarrierDrop, unlike the hover
                // path, which checks ICarrierFilter.
                if (mSelectedObject != EventSystem.current.currentSelectedGameObject)
                {
                    mSelectedObject = EventSystem.current.currentSelectedGameObject;

                    GameObject aCurrentRoot = (mSelectedObject != null && ExecuteEvents.CanHandleEvent<ICarrierDrop>(mSelectedObject)) ? mSelectedObject : null;

                    if (mReceiverObject != aCurrentRoot)
                    {
                        if (mReceiverObject != null) ExecuteEvents.Execute<ICarrierLeave>(mReceiverObject, mCurrentEventData, sCarrierLeave);

                        mReceiverObject = aCurrentRoot;

                        if (mReceiverObject != null)
                        {
                            ExecuteEvents.Execute<ICarrierEnter>(mReceiverObject, mCurrentEventData, sCarrierEnter);
                            ExecuteEvents.Execute<ICarrierFilter>(mReceiverObject, mCurrentEventData, sCarrierFilter);
                        }

                        // On a selection change the carrier snaps onto the newly selected
                        // receiver, because no pointer movement will place it there.
                        if (mReceiverObject != null) Position = mReceiverObject.transform.position;
                    }
                }
            }
        }

        // -------------------------------------------------------------------------------
        protected void ProccessActions()
        {
            if (mInputModule == null || String.IsNullOrEmpty(TakeDropAction)) return;

            // The code below runs only on the frame one of these press actions fires. Held Mouse
            // modifiers and pressed Take or Put actions then choose the portion. For example, when
            // idle, a MouseAction press while MouseTakeHalfAction is held calls Take(Half).
            if (mInputModule.GetButtonDown(this.MouseAction)
                || mInputModule.GetButtonDown(this.TakeOneAction)
                || mInputModule.GetButtonDown(this.TakeHalfAction)
                || mInputModule.GetButtonDown(this.PutOneAction)
                || mInputModule.GetButtonDown(this.TakeDropAction))
            {
                // Stays All unless a modifier picks One or Half.
                Portion aPortion = Portion.All;

                // Захапываем в том случае если не в состоянии переноса
                if (!mRun)
                {
                    // Takes a new stack only when no transfer is running.
                    if (mInputModule.GetButton(this.MouseTakeOneAction)
                        || mInputModule.GetButtonDown(this.TakeOneAction))
                    {
                        aPortion = Portion.One;
                    }
                    else if (mInputModule.GetButton(this.MouseTakeHalfAction)
                        || mInputModule.GetButtonDown(this.TakeHalfAction))
                    {
                        aPortion = Portion.Half;
                    }

                    Take(aPortion);
                }
                // Иначе бортуем если отпущен курсор
                else if (mInputModule.GetButton(this.MousePutOneAction)
                     || mInputModule.GetButtonDown(this.PutOneAction))
                {
                    aPortion = Portion.One;

                    Drop(aPortion);
                }
                // Иначе добавляем в перенос одну единицу
                else if (mInputModule.GetButton(this.MouseTakeOneAction)
                     || mInputModule.GetButtonDown(this.TakeOneAction))
                {
                    aPortion = Portion.One;

                    Append(aPortion);
                }
                // Иначе добавляем в перенос до половины
                else if (mInputModule.GetButton(this.MouseTakeHalfAction)
                    || mInputModule.GetButtonDown(this.TakeHalfAction))
                {
                    aPortion = Portion.Half;

                    Append(aPortion);
                }
                // Иначе бортуем если не добавлен в перенос
                else if (!Append(aPortion))
                {
                    Drop(aPortion);
                }
            }

            else if (mInputModule.GetButtonDown(this.CancelAction))
            {
                // Cancel is checked only when none of the press actions fired this frame.
                Cancel();
            }
        }

        // -------------------------------------------------------------------------------
        private void CreateCarrierObject()
        {
            // The carrier is created lazily once and then reused. It stays hidden until Start
            // activates it.
            if (mCarrierObject != null) return;

            GameObject aBluePrint = Resources.Load<GameObject>(mCarrierPrefabPath);
            if (aBluePrint == null) return;
            mCarrierObject = GameObject.Instantiate(aBluePrint);
            mCarrierObject.SetActive(false);
            mCarrierObject.name = aBluePrint.name;
        }

        // -------------------------------------------------------------------------------
        public void UpdateCarrierObject(CarrierEventData theEventData)
        {
            // Copies the item sprite and count onto the carrier's CarrierComponent, skipping any
            // part that is missing. It does nothing when there is no carrier object.
            if (mCarrierObject == null) return;

            var aComponent = mCarrierObject.GetComponent<CarrierComponent>();
            if (aComponent != null)
            {
                if (aComponent.SpriteRenderer != null)
                {
                    aComponent.SpriteRenderer.sprite = theEventData.ItemSprite;
                }

                if (aComponent.Label != null)
                {
                    aComponent.Label.text = theEventData.ItemCount.ToString();
                }
            }
        }

        // -------------------------------------------------------------------------------
        protected bool Start()
        {
            // Returns false when a transfer is already running, so the carrier is activated only
            // once per transfer.
            if (mRun) return false;

            CreateCarrierObject();
            if (mCarrierObject != null) mCarrierObject.SetActive(true);

            mInactive = false;
            mRun = true;

            return true;
        }

        protected bool Stop()
        {
            // Only hides the carrier and clears mRun. StopTransfer does the rest of the cleanup.
            if (!mRun) return false;

            mRun = false;

            if (mCarrierObject != null) mCarrierObject.SetActive(false);

            return true;
        }

        // -------------------------------------------------------------------------------
        protected CarrierEventData AllocateEventData()
        {
            CarrierEventData aEventData;
            // Reused data is Reset before it is handed out. New data is bound to the EventSystem
            // that is current at allocation time.
            if (mEventDataPool.Count > 0)
            {
                aEventData = mEventDataPool.Pop();
                aEventData.Reset();
            }
            else
            {
                aEventData = new CarrierEventData(EventSystem.current);
            }
            return aEventData;
        }

        protected bool FreeEventData(CarrierEventData theEventData)
        {
            // The Contains check stops the same instance from being pushed twice, which would
            // later give it to two transfers at once. The check is a linear scan of the pool.
            if (theEventData == null || mEventDataPool.Contains(theEventData)) return false;

            mEventDataPool.Push(theEventData);
            return true;
        }

        // -------------------------------------------------------------------------------
        public bool Cancel()
        {
            // Notifies the source through ICarrierCancel, then CancelEvent subscribers, and only
            // then ends the transfer. Handlers can therefore still read Item and the event data.
            if (!mRun || mCurrentEventData == null) return false;

            ExecuteEvents.Execute<ICarrierCancel>(mSourceObject, mCurrentEventData, sCarrierCancel);

            if (mCancelEvent != null) mCancelEvent(this);

            StopTransfer();

            return true;
        }

        // -------------------------------------------------------------------------------
        public bool Take(Portion thePortion)
        {
            // Only an idle manager can take, and only from the selected object. That object must
            // handle ICarrierDrop, so only objects that can receive items can be sources.
            if (mRun || EventSystem.current == null) return false;

            var aSourceObject = EventSystem.current.currentSelectedGameObject;

            if (aSourceObject == null || !ExecuteEvents.CanHandleEvent<ICarrierDrop>(aSourceObject)) return false;

            var aEventData = AllocateEventData();
            aEventData.Portion = thePortion;

            // Execute returns false when no handler runs. The handler must also set Take to accept
            // the request, and on either refusal the data goes back to the pool.
            if (!ExecuteEvents.Execute<ICarrierTake>(aSourceObject, aEventData, sCarrierTake) || !aEventData.Take)
            {
                FreeEventData(aEventData);
                return false;
            }

            mSourceObject = aSourceObject;

            // When the source also filters, it becomes the first receiver, so dropping before
            // moving puts the stack back onto the source.
            if (ExecuteEvents.Execute<ICarrierFilter>(aSourceObject, aEventData, sCarrierFilter))
            {
                mReceiverObject = aSourceObject;
            }

            StartTransfer(aEventData);

            if (mTakeEvent != null) mTakeEvent(this);

            return true;
        }

        // -------------------------------------------------------------------------------
        public bool Drop(Portion thePortion)
        {
            // Setting Portion first lets the receiver's filter judge the requested amount. The
            // filter must set Drop and may set Swap.
            if (!mRun || mReceiverObject == null || mCurrentEventData == null) return false;

            mCurrentEventData.Portion = thePortion;

            if (!ExecuteEvents.Execute<ICarrierFilter>(mReceiverObject, mCurrentEventData, sCarrierFilter)) return false;

            // An empty stack or a refused drop leaves the transfer running unchanged.
            if (!mCurrentEventData.Drop || mCurrentEventData.ItemCount <= 0) return false;
                        
            // Without Swap only part of the stack moves. With Swap the receiver's contents are
            // exchanged for the carried stack.
            if (!mCurrentEventData.Swap)
            {
                return DropPortion(thePortion);
            }
            else
            {
                Swap();

                return true;
            }
        }

        // -------------------------------------------------------------------------------
        public bool Append(Portion thePortion)
        {
            // Takes more items from the receiver into the same event data. The receiver's
            // ICarrierTake handler adds to it, and the carrier's count label is then refreshed.
            if (!mRun || mReceiverObject == null || mCurrentEventData == null) return false;

            mCurrentEventData.Portion = thePortion;

            if (!ExecuteEvents.Execute<ICarrierFilter>(mReceiverObject, mCurrentEventData, sCarrierFilter)) return false;

            // The receiver's filter must set Append. When it refuses, a plain press in
            // ProccessActions falls back to Drop.
            if (!mCurrentEventData.Append || mCurrentEventData.ItemCount <= 0) return false;

            if (!ExecuteEvents.Execute<ICarrierTake>(mReceiverObject, mCurrentEventData, sCarrierTake)) return false;

            UpdateCarrierObject(mCurrentEventData);

            if (mTakeEvent != null) mTakeEvent(this);

            return true;
        }

        // -------------------------------------------------------------------------------
        // Помещает cостояние перебрасываемых предемтов в цель
        //  учитывая отбрасывания излишков и т.п.
        // Если состояния идентичны то обмен состояний не устанавливается!
        //  то есть предмет не сбрасывается куда попало.
        private bool DropPortion(Portion thePortion)
        {
            if (!mRun || mReceiverObject == null) return false;

            var aEventData = mCurrentEventData;
            if (aEventData == null || !aEventData.Drop || aEventData.ItemCount <= 0) return false;

            // Worked values: with ItemCount 5, One gives 1, Half gives 2 and All gives 5. With
            // ItemCount 1, Half gives 1. The receiver's drop handler reads PortionSize.
            aEventData.PortionSize = 0;
            aEventData.Portion = thePortion;

            switch (thePortion)
            {
                case Portion.One: aEventData.PortionSize = 1; break;

                case Portion.Half:
                    aEventData.PortionSize = aEventData.ItemCount > 1 ? aEventData.ItemCount / 2 : 1;
                    break;

                case Portion.All: aEventData.PortionSize = aEventData.ItemCount; break;
            }

            // Nothing is subtracted unless a drop handler ran on the receiver.
            if (!ExecuteEvents.Execute<ICarrierDrop>(mReceiverObject, aEventData, sCarrierDrop)) return false;

            // After dropping Half of 5, 3 items remain and the carrier stays with a new label.
            // After All, the count is 0 and the transfer stops.
            aEventData.ItemCount -= aEventData.PortionSize;

            if (mDropEvent != null) mDropEvent(this);

            if (aEventData.ItemCount <= 0)
            {
                StopTransfer();
            }
            else
            {
                UpdateCarrierObject(aEventData);
            }

            return true;
        }

        // -------------------------------------------------------------------------------
        // При смене состояний у обоих предметов меняем местами свойства LastSource
        private bool Swap()
        {
            // Takes the receiver's whole stack into fresh event data, drops the whole carried
            // stack into the receiver, then restarts the transfer with the taken stack. The
            // carrier ends up holding what the receiver held.
            if (!mRun || mReceiverObject == null) return false;

            var aEventData = mCurrentEventData;
            if (aEventData == null || !aEventData.Drop || aEventData.ItemCount <= 0) return false;

            CarrierEventData aRetiEventData = AllocateEventData();
            aRetiEventData.Portion = Portion.All;

            // These are saved because StopTransfer clears both fields, and they are needed to
            // restart the transfer.
            GameObject aSourceObject = mSourceObject;
            GameObject aReceiverObject = mReceiverObject;

            if (!ExecuteEvents.Execute<ICarrierTake>(mReceiverObject, aRetiEventData, sCarrierTake))
            {
                FreeEventData(aRetiEventData);
                return false;
            }

            aEventData.Portion = Portion.All;
            aEventData.PortionSize = aEventData.ItemCount;

            if (!ExecuteEvents.Execute<ICarrierDrop>(mReceiverObject, aEventData, sCarrierDrop))
            {
                FreeEventData(aRetiEventData);
                return false;
            }

            if (mDropEvent != null) mDropEvent(this);

            // Ends the old transfer, which pools aEventData, before the new one starts with
            // aRetiEventData.
            StopTransfer();

            mSourceObject = aSourceObject;

            // The receiver stays the target only if it filters the new stack, so an immediate
            // second drop can reverse the swap.
            if (ExecuteEvents.Execute<ICarrierFilter>(aReceiverObject, aRetiEventData, sCarrierFilter))
            {
                mReceiverObject = aReceiverObject;
            }

            StartTransfer(aRetiEventData);

            if (mTakeEvent != null) mTakeEvent(this);

            return true;
        }

        // -------------------------------------------------------------------------------
        // Запускаем состояние перебрасывания предмета
        private bool StartTransfer(CarrierEventData theEventData)
        {
            // Calls Start, then places the carrier on the receiver, which right after Take is the
            // source. This lets the carrier appear at the slot before the pointer moves.
            if (mRun) return false;

            mCurrentEventData = theEventData;

            Start();
            if (mReceiverObject != null) Position = mReceiverObject.transform.position;

            UpdateCarrierObject(mCurrentEventData);

            return true;
        }

        // Заверщаем перебросиывание предмета
        private bool StopTransfer()
        {
            // Stop runs first so UpdatePosition and input stop treating the transfer as live.
            // Leave is sent while the event data is still valid, and only after that is the data
            // pooled.
            if (!mRun || mCurrentEventData == null) return false;

            Stop();

            mSourceObject = null;

            if (mReceiverObject != null)
            {
                ExecuteEvents.Execute<ICarrierLeave>(mReceiverObject, mCurrentEventData, sCarrierLeave);

                mReceiverObject = null;
            }

            FreeEventData(mCurrentEventData);
            mCurrentEventData = null;

            return true;
        }

        // -------------------------------------------------------------------------------
        private static readonly ExecuteEvents.EventFunction<ICarrierTake> sCarrierTake = ExecuteCarrierTake;
        private static readonly ExecuteEvents.EventFunction<ICarrierCancel> sCarrierCancel = ExecuteCarrierCancel;
        private static readonly ExecuteEvents.EventFunction<ICarrierEnter> sCarrierEnter = ExecuteCarrierEnter;
        private static readonly ExecuteEvents.EventFunction<ICarrierLeave> sCarrierLeave = ExecuteCarrierLeave;
        private static readonly ExecuteEvents.EventFunction<ICarrierFilter> sCarrierFilter = ExecuteCarrierFilter;
        private static readonly ExecuteEvents.EventFunction<ICarrierDrop> sCarrierDrop = ExecuteCarrierDrop;

        public static void ExecuteCarrierTake(ICarrierTake theHandler, BaseEventData theEventData)
        {
            // ValidateEventData casts the base data to CarrierEventData and throws if the data has
            // another type.
            theHandler.OnCarrierTake(ExecuteEvents.ValidateEventData<CarrierEventData>(theEventData));
        }

        public static void ExecuteCarrierCancel(ICarrierCancel theHandler, BaseEventData theEventData)
        {
            theHandler.OnCarrierCancel(ExecuteEvents.ValidateEventData<CarrierEventData>(theEventData));
        }

        public static void ExecuteCarrierEnter(ICarrierEnter theHandler, BaseEventData theEventData)
        {
            theHandler.OnCarrierEnter(ExecuteEvents.ValidateEventData<CarrierEventData>(theEventData));
        }

        public static void ExecuteCarrierLeave(ICarrierLeave theHandler, BaseEventData theEventData)
        {
            theHandler.OnCarrierLeave(ExecuteEvents.ValidateEventData<CarrierEventData>(theEventData));
        }

        public static void ExecuteCarrierDrop(ICarrierDrop theHandler, BaseEventData theEventData)
        {
            theHandler.OnCarrierDrop(ExecuteEvents.ValidateEventData<CarrierEventData>(theEventData));
        }

        public static void ExecuteCarrierFilter(ICarrierFilter theHandler, BaseEventData theEventData)
        {
            theHandler.OnCarrierFilter(ExecuteEvents.ValidateEventData<CarrierEventData>(theEventData));
        }
        //================================================================================
    }
}

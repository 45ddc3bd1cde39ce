namespace Quavetro.Game.Dungeons
{
    using System;

    using UnityEngine;

    using Engine;

    using Vector2i = Engine.Geom2d.Vector2i;

    using Actors;

    using Base;

    using Entities;

    using Fauna;


    using Players;

    using Rpgs;

    using Scenes;

    using Session;

    using Utils;

    /// <summary>
    /// A dungeon scene
    /// </summary>
    public partial class DungeonScene : MonoBehaviour
    {
        /// <summary>
        /// Дальность видимости мобов от игрока
        /// </summary>
        [HideInInspector]
        public int activeFloorRange = 2;

        /// <summary>
        /// Скорость лифта
        /// </summary>
        private float mElevatorSpeed = 8f;

        /// <summary>
        /// Скорость с коэффИциентом
        /// </summary>
        private float mElevatorRatioSpeed = 1f;

        /// <summary>
        /// Где находится в данный момент лифт
        /// </summary>
        private float mElevatorRatio = 1f;

        /// <summary>
        /// Мир
        /// </summary>
        private Dungeon mDungeon;

        /// <summary>
        /// Поведение
        /// </summary>
        private DungeonBehaviour mDungeonBehaviour;
        
        /// <summary>
        /// Стартовая позиция игрока
        /// </summary>
        private Vector2i mPlayerPosition = Vector2i.Zero;

        private readonly IGameSession mGameSession;

        private readonly SceneCamera mSceneCamera;

        private readonly SceneLoader mSceneLoader;

        /// <summary>
        /// Игрок
        /// </summary>
        private Player player;

        private Rigidbody2D playerPhysics;

        private bool mElevatorRun;

        private DungeonDoor mElevatorBeginDoor;

        private DungeonDoor mElevatorEndDoor;

        private GameObject mStartRoad;

        public DungeonScene()
        {
            DContainer.TryResolve(out mGameSession);
            DContainer.TryResolve(out mSceneCamera);
            DContainer.TryResolve(out mSceneLoader);
        }

        /// <summary>
        /// Поведение
        /// </summary>
        public DungeonBehaviour DungeonBehaviour { get { return mDungeonBehaviour; } }

        /// <summary>
        /// Подземелье
        /// </summary>
        public Dungeon Dungeon { get { return mDungeon; } }

        #region Unity

        /// <summary>
        /// Awakes this instance.
        /// </summary>
        private void Awake()
        {
            mElevatorRun = false;

            Initialize();

            SceneSettings aSceneSettings = GetComponent<SceneSettings>();

            if (aSceneSettings != null && mGameSession != null)
            {
                Player aPlayer = mGameSession.Actors.Player;

                if (aPlayer != null)
                {
                    // То на вход и выход выхода по месту положению игрока на уровне
                    Vector2i aTile = aPlayer.PortalTile;
                    aTile.x = aTile.x * 2 + 1;
                    aSceneSettings.startPlayerPosition[1] = mDungeon.GetTileLocation4X(aTile);
                }
            }

            // Запускаем загрузку уровня
            StartLoading();
            SetCamera();
        }

        /// <summary>
        /// Start this instance.
        /// </summary>
        private void Start()
        {
            // Инициализация
            InitializePawn();
        }

        /// <summary>
        /// Called when this instance is being destroyed
        /// </summary>
        private void OnDestroy()
        {
            if (mDungeon != null)
            {
                mDungeon.Behaviour = null;
                mDungeon = null;
            }

            if (mGameSession.Actors.Player != null && mGameSession.Actors.Player.Behaviour != null)
            {
                mGameSession.Actors.Player.Behaviour.Mover.ChangeEvent -= OnPlayerPositionChanged;
            }
        }

        /// <summary>
        /// Обновление
        /// </summary>
        private void Update()
        {
            float aDelta = Time.deltaTime;
            
            UpdateElevator(aDelta);
        }

        #endregion // Unity

        /// <summary>
        /// Инициализация
        /// </summary>
        private void Initialize()
        {
            // Создаем подземелье
            GameObject aDungeonGameObject = new GameObject("Dungeon");
            mDungeonBehaviour = aDungeonGameObject.AddComponent<DungeonBehaviour>();
            mDungeonBehaviour.scene = this;

            mGameSession.Dungeons.Behaviour = mDungeonBehaviour;

            mDungeon = mGameSession.Dungeons.GetDungeon(mSceneLoader.location);
            mDungeonBehaviour.Initialize(mDungeon);
        }

        /// <summary>
        /// Запускает загрузку карты
        /// </summary>
        public void StartLoading()
        {
            mDungeonBehaviour.Load(mSceneLoader.location);
        }

        /// <summary>
        /// Установить камеру
        /// </summary>
        private void SetCamera()
        {
            if (mSceneCamera != null)
            {
                mSceneCamera.GetComponent<Camera>().backgroundColor = new Color32(11, 11, 11, 255); // BLACK
            }
        }

        /// <summary>
        /// Событие запущенно при загрузки уровня
        /// </summary>
        public void SceneLoaded()
        {
            // Обновление для пост-эффектов
            UpdateCameraEffect();

            Player aPlayer = mGameSession.Actors.Player;

            if (aPlayer.Behaviour != null)
            {
                aPlayer.Behaviour.Mover.ChangeEvent += OnPlayerPositionChanged;
            }

            if (mStartRoad != null)
            {
                var aCollider = mStartRoad.GetComponent<Collider2D>();

                if (aCollider != null)
                    aCollider.enabled = false;

                UnityEngine.Object.Destroy(mStartRoad);

                mStartRoad = null;
            }

            // Set last player position
            if (mGameSession != null)
            {
                foreach (var aActor in mGameSession.Actors)
                {
                    if (aActor.ActorBehaviour != null)
                        aActor.ActorBehaviour.PlaceOnGround();
                }
            }

            // Look at player
            LookAtPlayer();

            // Schedule finish callback.
            if (mSceneLoader != null)
            {
                mSceneLoader.SceneLoaded();
            }
        }

        /// <summary>
        /// Инициализация в Pawn
        /// </summary>
        private void InitializePawn()
        {
            // Look at player..
            player = mGameSession.Actors.Player;

            CreateStartRoad();

            LookAtPlayer();
        }

        /// <summary>
        /// Look at player
        /// </summary>
        private void LookAtPlayer()
        {
            if (player == null || mSceneCamera == null)
                return;

            mSceneCamera.transform.position = new Vector3(
                player.Position.x,
                player.Position.y + 3.7f,
                mSceneCamera.transform.position.z);
        }

        /// <summary>
        /// Create start road to platform
        /// </summary>
        private void CreateStartRoad()
        {
            mStartRoad = new GameObject("StartRoad");
            mStartRoad.transform.position = new Vector3(player.Position.x, player.Position.y - .5f, 0f);
            mStartRoad.AddComponent<BoxCollider2D>();
            mStartRoad.GetComponent<BoxCollider2D>().size = new Vector2(1f, .2f);
            mStartRoad.GetComponent<BoxCollider2D>().offset = new Vector2(0f, -.1f);
        }

        /// <summary>
        /// Получает дверь по местоположению
        /// </summary>
        /// <param name="theTilePos">Тайл</param>
        /// <returns>Возвращает дверь</returns>
        public DungeonDoor GetDoor(Vector2i theTilePos)
        {
            if (mDungeonBehaviour == null)
                return null;

            var aDoor = mDungeonBehaviour.GetDoor(theTilePos);

            if (aDoor != null)
                return aDoor.GetComponentInChildren<DungeonDoor>();

            return null;
        }

        public void OnDoorMoveUp(BaseDoor theDoor)
        {
            var aDungeonDoor = theDoor as DungeonDoor;

            if (aDungeonDoor == null)
                return;

            MoveElevator(aDungeonDoor, false);
        }

        public void OnDoorMoveDown(BaseDoor theDoor)
        {
            var aDungeonDoor = theDoor as DungeonDoor;

            if (aDungeonDoor == null)
                return;

            MoveElevator(aDungeonDoor, true);
        }

        public void GеtOutOfDungeon(BaseDoor theDoor)
        {
            mElevatorBeginDoor = theDoor as DungeonDoor;
            mGameSession.Actors.Player.StartAnchor = Player.LocationAnchor.None;
            LoadingScreenUp();
        }

        private void LoadingScreenUp()
        {
            if (mElevatorBeginDoor != null)
            {
                mElevatorBeginDoor.Open(true);
            }

            string aRawLocationName = Locations.GetName(mSceneLoader.location);

            // карта "CD00 - CraftDungeon" и "RD00 - RestoreDungeon" и "LD00 - LootDungeon.
            if (aRawLocationName.IndexOf("CD") > -1)
            {
                aRawLocationName = aRawLocationName.Replace("CD", "Workshop");
            }
            else if (aRawLocationName.IndexOf("RD") > -1)
            {
                aRawLocationName = aRawLocationName.Replace("RD", string.Empty);
            }
            else if (aRawLocationName.IndexOf("LD") > -1)
            {
                aRawLocationName = aRawLocationName.Replace("LD", string.Empty);
            }

            var aLocation = (Location)Enum.Parse(typeof(Location), aRawLocationName);

            mSceneLoader.FadeOutEnd += OnSceneFadeOut;

            mSceneLoader.SwitchToScene(aLocation);
        }

        private void OnSceneFadeOut(SceneLoader loader)
        {
            if (mElevatorBeginDoor != null)
            {
                mElevatorBeginDoor.Close(true);
            }

            loader.FadeOutEnd -= OnSceneFadeOut;
        }

        /// <summary>
        /// Двигает лифт
        /// </summary>
        /// <param name="theDoor">Дверь лифта</param>
        /// <param name="theDirection">Направление движения</param>
        public bool MoveElevator(DungeonDoor theDoor, bool theDirection)
        {
            if (mElevatorRun)
                return false;

            mElevatorRun = true;

            var aTilePos = theDoor.TilePos;

            // Начало
            mElevatorBeginDoor = theDoor;
            mElevatorBegin = mDungeon.GetTileLocation2X(aTilePos) + new Vector2(2.86f, -4.87f);

            // Конечный
            aTilePos.y += theDirection ? 1 : -1;
            mElevatorEndDoor = GetDoor(aTilePos);
            mElevatorEnd = mDungeon.GetTileLocation2X(aTilePos) + new Vector2(2.86f, -4.87f);

            float aHeight = Math.Abs(mElevatorBegin.y - mElevatorEnd.y);

            // Считаем скорость
            mElevatorRatioSpeed = mElevatorSpeed / aHeight;
            mElevatorRatio = 0.0f;

            // Начинаем движение
            OnElevatorBeginMove();

            return true;
        }

        /// <summary>
        /// Update the elevator if it is moving
        /// </summary>
        /// <param name="theDelta">the Delta</param>
        private void UpdateElevator(float theDelta)
        {
            if (!mElevatorRun)
                return;

            // Двигаем
            mElevatorRatio += mElevatorRatioSpeed * theDelta;
            // Контроллим переход за границы
            mElevatorRatio = Math.Min(1f, mElevatorRatio);
            //  Меняем положение
            player.Position = Vector2.Lerp(mElevatorBegin, mElevatorEnd, mElevatorRatio);

            if (mElevatorRatio >= 1f)
            {
                // Закончились
                mElevatorRun = false;
                // Оповещаем об этом...
                OnElevatorEndMove();
            }
        }

        /// <summary>
        /// Событие для начала движения лифта
        /// </summary>
        private void OnElevatorBeginMove()
        {
            Player aPlayer = mGameSession.Actors.Player;

            if (aPlayer != null && aPlayer.Behaviour != null && aPlayer.Behaviour.HealthOwner != null)
            {
                aPlayer.Behaviour.HealthOwner.enabled = false;
            }

            // Paused
            mGameSession.Actors.Pause = true;
            // Make player ignored
            SetActivePhysicsPlayer(false);
            // Прячем игрока
            SetPlayerZ(7f);

            if (DungeonBehaviour != null)
                DungeonBehaviour.IsLightOn = false;
        }

        /// <summary>
        /// Событие для начала Конца движение лифта
        /// </summary>
        private void OnElevatorEndMove()
        {
            Player aPlayer = mGameSession.Actors.Player;

            if (aPlayer != null && aPlayer.Behaviour != null && aPlayer.Behaviour.HealthOwner != null)
            {
                aPlayer.Behaviour.HealthOwner.enabled = true;
            }

            // Un paused
            mGameSession.Actors.Pause = false;
            // Make player available
            SetActivePhysicsPlayer(true);
            // Показываем игрока
            SetPlayerZ(0f);

            if (DungeonBehaviour != null)
                DungeonBehaviour.IsLightOn = true;

            // Set end door
            if (mElevatorEndDoor != null)
                mElevatorEndDoor.Open(true);

            // Close Door
            if (mElevatorBeginDoor != null)
                mElevatorBeginDoor.Close(true);

			if(GM.IsMultiplayer())
             	mGameSession.Multiplayer.SetPlayerPosition();

            // Меняем этаж игрока
            OnPlayerFloorChanged(GetActorFloor());

            mGameSession.Actors.Player.GetBehaviour<DoorBehaviour>().TurnBack(
                delegate
                {
                    // Close Door
                    if (mElevatorEndDoor != null)
                        mElevatorEndDoor.Close(true);
                });
        }

        /// <summary>
        /// Меняет этаж
        /// </summary>
        /// <param name="thePlayerFloor">Этаж игрока</param>
        private void OnPlayerFloorChanged(int thePlayerFloor)
        {
            // Этаж
            mDungeonBehaviour.OnPlayerFloorChanged(thePlayerFloor);

            // Multiplayer
            if (GM.IsMultiplayer())
                mGameSession.Multiplayer.OnPlayerChangeFloor();

            // AI Мобов
            UpdateMobAi();

            // CameraEffects
            UpdateCameraEffect();
        }
        
        /// <summary>
        /// Инсталирует шейдер неба для игрока
        /// </summary>
        /// <param name="player">Игрок</param>
        public void InstallShader(Player player)
        {
            if (this.DungeonBehaviour != null)
                this.DungeonBehaviour.InstallShader(player);
        }

        /// <summary>
        /// Обновляет AI Мобов
        /// </summary>
        private void UpdateMobAi()
        {
            if (mGameSession.Fauna != null && mGameSession.Fauna.Updater != null)
            {
                if (GM.IsMultiplayer())
                {
                    // Фильтр всех этажей мобов
                    MultiplayerPlayerData aData = mGameSession.Multiplayer.FindPlayer(mGameSession.Multiplayer.GetNetworkID());

                    if(aData != null )
                        mGameSession.Fauna.Updater.UpdateDungeonCreatureAi(aData.ownedFloorStart, aData.ownedFloorEnd);
                }
                else
                {
                    // Фильтр всех этажей мобов
                    mGameSession.Fauna.Updater.UpdateDungeonCreatureAi(mGameSession.Actors.Player.Floor - activeFloorRange, mGameSession.Actors.Player.Floor + activeFloorRange);
                }
            }
        }

        /// <summary>
        /// Обновляет пост-эффекты
        /// </summary>
        private void UpdateCameraEffect()
        {
            int playerFloor = GetActorFloor();
            int maxFloor = mDungeon.Height;
            ImageEffect aEffect = (mSceneCamera != null) ? mSceneCamera.GetComponent<ImageEffect>() : null;
            
            if (aEffect != null)
                aEffect.intensity = 0.1f + 0.9f * ((float)playerFloor / (float)maxFloor);
        }

        /// <summary>
        /// Устанавливает Z позицию игрока
        /// </summary>
        /// <param name="z">позиция</param>
        private void SetPlayerZ(float z)
        {
            if (player != null && player.Transform != null)
            {
                player.Transform.position = new Vector3(
                    player.Transform.position.x,
                    player.Transform.position.y,
                    z);
            }
        }

        /// <summary>
        /// Устанавливает возможность взаимодействия игрока
        /// </summary>
        /// <param name="isActve">Активен ли он</param>
        private void SetActivePhysicsPlayer(bool isActve)
        {
            PlayerBehaviour aPlayerBehaviour = player.Behaviour;

            if (aPlayerBehaviour != null)
            {
                HpOwner aHp = aPlayerBehaviour.GetComponent<HpOwner>();

                if (aHp != null)
                    aHp.enabled = isActve;

                if (aPlayerBehaviour.GetComponent<Rigidbody2D>() != null)
                    aPlayerBehaviour.GetComponent<Rigidbody2D>().isKinematic = !isActve;

                if (aPlayerBehaviour.GetComponent<Collider2D>() != null)
                    aPlayerBehaviour.GetComponent<Collider2D>().isTrigger = !isActve;
            }
        }

        private bool IsPhysicsPlayer()
        {
            if (playerPhysics == null && player.GameObject.GetComponent<Rigidbody2D>())
                playerPhysics = player.GameObject.GetComponent<Rigidbody2D>();

            if (playerPhysics != null)
                return !playerPhysics.isKinematic;

            return false;
        }

        /// <summary>
        /// Получает на каком этаже игрок
        /// </summary>
        /// <returns>Возвращает номер этажа</returns>
        public int GetActorFloor(Actor theActor = null)
        {
            if (theActor == null)
            {
                theActor = mGameSession.Actors.Player;

                if (theActor == null)
                    return -1;
            }

            return GetFloor(theActor.Position);
        }

        /// <summary>
        /// Получает тайловые координаты игрока
        /// </summary>
        /// <returns>Возвращает координаты игрока</returns>
        public Vector2i GetActorTilePos(Actor theActor = null)
        {
            if (theActor == null)
            {
                theActor = mGameSession.Actors.Player;

                if (theActor == null)
                    return Vector2i.Zero;
            }

            return GetTilePos2X(theActor.Position);
        }

        /// <summary>
        /// Компенсирует координты на этаж
        /// </summary>
        /// <param name="thePosition">Местоположение</param>
        /// <returns>Возвращает этаж</returns>
        public int GetFloor(Vector2 thePosition)
        {
            return mDungeon == null ? -1 : mDungeon.GetFloor(thePosition);
        }

        /// <summary>
        /// Компенсирует положение в тайловые координаты
        /// </summary>
        /// <param name="thePosition">Местоположение</param>
        /// <returns>Возвращает тайловые координаты</returns>
        public Vector2i GetTilePos(Vector2 thePosition)
        {
            return mDungeon == null ? Vector2i.Zero : mDungeon.GetTilePos(thePosition);
        }

        /// <summary>
        /// Компенсирует положение в тайловые координаты
        /// </summary>
        /// <param name="thePosition">Местоположение</param>
        /// <returns>Возвращает тайловые координаты</returns>
        public Vector2i GetTilePos2X(Vector2 thePosition)
        {
            return mDungeon == null ? Vector2i.Zero : mDungeon.GetTilePos2X(thePosition);
        }

        /// <summary>
        /// Компенсирует положение в тайловые координаты
        /// </summary>
        /// <param name="thePosition">Местоположение</param>
        /// <returns>Возвращает тайловые координаты</returns>
        public Vector2i GetTilePos4X(Vector2 thePosition)
        {
            return mDungeon == null ? Vector2i.Zero : mDungeon.GetTilePos4X(thePosition);
        }

        /// <summary>
        /// Проверяет является ли помещенная в эти координты сущность - дверь
        /// </summary>
        /// <param name="theTilePos">тайловые координаты</param>
        /// <returns>Возвращает true если дверь</returns>
        private bool IsDoorBelow(Vector2i theTilePos)
        {
            return (IsTileEntity(theTilePos, EntityType.Doorway) || IsTileEntity(theTilePos, EntityType.CraftDoor)) &&
                (IsTileEntity(theTilePos + Vector2i.Up, EntityType.Doorway) || IsTileEntity(theTilePos + Vector2i.Up, EntityType.CraftDoor));
        }

        /// <summary>
        /// Проверяет является ли помещенная в эти координты сущность - крафт дверь
        /// </summary>
        /// <param name="theTilePos">тайловые координаты</param>
        /// <returns>Возвращает true если дверь</returns>
        private bool IsDoorAbove(Vector2i theTilePos)
        {
            return (IsTileEntity(theTilePos, EntityType.Doorway) || IsTileEntity(theTilePos, EntityType.CraftDoor)) &&
                (IsTileEntity(theTilePos - Vector2i.Up, EntityType.Doorway) || IsTileEntity(theTilePos - Vector2i.Up, EntityType.CraftDoor));
        }

        /// <summary>
        /// Проверяет является ли помещенная в эти координты сущность - выход
        /// </summary>
        /// <param name="theTilePos">тайловые координаты</param>
        /// <returns>Возвращает true если дверь</returns>
        private bool IsStartDoor(Vector2i theTilePos)
        {
            return IsTileEntity(theTilePos, EntityType.StartDoor);
        }

        /// <summary>
        /// Проверяет является ли помещенная в эти координты сущность - тип
        /// </summary>
        /// <param name="theTilePos">тайловые координаты</param>
        /// <param name="theType">Тип</param>
        /// <returns>Возвращает true если дверь</returns>
        private bool IsTileEntity(Vector2i theTilePos, EntityType theType)
        {
            return mDungeon.GetEntity(theTilePos) == theType;
        }

        /// <summary>
        /// Событие изменения позиции игрока
        /// </summary>
        /// <param name="theMover">РвотчИК</param>
        private void OnPlayerPositionChanged(ActorMover theMover)
        {
            Vector2i aTilePos = GetTilePos4X(theMover.Position);

            if (mPlayerPosition != aTilePos)
            {
                if (mPlayerPosition != Vector2i.Zero)
                {
                    // Reveal tile
                    mDungeonBehaviour.LeaveTrace(mPlayerPosition);
                }

                mPlayerPosition = aTilePos;
            }
        }
    }
}

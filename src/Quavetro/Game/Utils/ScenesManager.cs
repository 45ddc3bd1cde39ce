/*
 * Keeps one SceneData record per location, keyed by the location's int value, and runs each
 * record's wind timer. Start and Stop switch ticking on and off. Update adds frame time to each
 * record it may update and toggles that location's wind once NeedStart reports true. In
 * multiplayer a wind change is sent as a WIND_INIT event instead of being applied here. SetWind
 * stores the state and timer and, for the loaded location, starts or stops the scene's wind
 * effects.
 */
using Quavetro.Game.Base;
using System.Collections.Generic;
using UnityEngine;

namespace Quavetro.Game.Utils
{
    // Класс принимает решения по поддержании локаций
    public class ScenesManager
    {
        /// <summary>
        /// Update does nothing until Start sets this, and Stop clears it again.
        /// </summary>
        private bool isEnable;
        
        public Dictionary<int, SceneData> scenes = new Dictionary<int, SceneData>();

        public ScenesManager()
        {

        }

        public void Start()
        {
            isEnable = true;
        }

        public void Stop()
        {
            isEnable = false;
            Clear();
        }

        private void Clear()
        {

        }

        public void Update(float dt)
        {
            if (!isEnable)
                return;

            foreach (KeyValuePair<int, SceneData> item in scenes)
            {
                SceneData s = item.Value;
                // Adding to dt here does not add or remove dictionary entries, and ToggleWind only
                // reads an existing key, so the loop is not changed while enumerating.
                if (CanUpdate(s.location))
                {
                    s.dt += dt;
                    if (s.NeedStart())
                    {
                        ToggleWind(s.location, !s.isWind);
                    }
                }
            }
        }

        // Ветер на сцене нужно синхронизовать между игроками и ведет его только ОНЛИ и без мультиплеера
        private bool CanUpdate(Location location)
        {
            if (Kernel.Profiles.IsMultiplayerMode)
            {
                // In multiplayer, only the loaded location ticks, and only on the client that owns
                // the scene. In single player every stored location ticks.
                return location == Kernel.SceneLoader.location && Kernel.Multiplayers.IsSceneOwner();
            }
            return true;
        }

        public bool IsSceneInitialized(Location location)
        {
            return scenes.ContainsKey((int)location);
        }

        public SceneData GetScene(Location location)
        {
            // Creates the record on first request, so any read of a location starts its state.
            if (!scenes.ContainsKey((int)location))
            {
                scenes.Add((int)location, new SceneData(location));
            }
            return scenes[(int)location];
        }

        public void InitWind(Location location)
        {
            SceneData s = GetScene(location);
            s.isWind = false;
            // A fresh wind state always starts calm, with a new timer from SetWindTimer.
            s.SetWindTimer();

            if (CanUpdate(s.location))
            {
                if (GM.IsMultiplayer() && Kernel.SceneLoader.location == location)
                {
                    // In multiplayer, only the loaded location is broadcast. timeWind is cast to
                    // int for the event, which drops any fraction of a second.
                    Kernel.Multiplayers.SendEvent(MultiplayerEvent.WIND_INIT, (int)location, s.isWind ? 1 : 0, (int)s.timeWind, string.Empty);
                }
                else
                {
                    SetWind(s.location, s.isWind, s.timeWind);
                }
            }
        }

        public void SetWind(Location location, bool state, float time)
        {
            SceneData s = GetScene(location);
            // Resets the elapsed time, so time now counts against the new duration.
            s.dt = 0f;
            s.timeWind = time;
            s.isWind = state;

            if (Kernel.SceneLoader.location == location)
            {
                // Visual changes apply only when this location is loaded and its SceneBehaviour
                // reports HasWind.
                SceneBehaviour currentScene = Kernel.GameSystem.SceneSettings.GetComponent<SceneBehaviour>();
                if (currentScene != null && currentScene.HasWind())
                {
                    if (s.isWind)
                    {
                        currentScene.StartWind();
                    }
                    else
                    {
                        currentScene.StopWind();
                    }
                }
            }
        }

        public void ToggleWind(Location location, bool state)
        {
            SceneData s = GetScene(location);
            s.isWind = state;
            s.SetWindTimer();

            if (GM.IsMultiplayer())
            {
                Kernel.Multiplayers.SendEvent(MultiplayerEvent.WIND_INIT, (int)location, s.isWind ? 1 : 0, (int)s.timeWind, string.Empty);
            }
            else
            {
                SetWind(s.location, s.isWind, s.timeWind);
            }
        }

        public void UpdateActiveScene()
        {
            Location location = Kernel.SceneLoader.location;

            if (IsSceneInitialized(location))
            {
                SceneData s = GetScene(location);
                // Reapplies the stored state with the time that is left. With timeWind 30 and dt
                // 12 it passes 18, and SetWind then resets dt to 0.
                SetWind(s.location, s.isWind, s.timeWind - s.dt);
            }
        }

    }
}

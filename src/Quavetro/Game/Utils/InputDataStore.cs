/*
 * Persists the keyboard and joystick bindings of the Rewired player named "Player0" in a text file
 * under the Resources folder of Application.dataPath. Each section is a count line followed by
 * that many entries. Keyboard lines hold the action name and key code; joystick lines hold the
 * action name, element id, element type, axis range and axis contribution, all joined with '|'.
 * Initialisation loads and then immediately saves, so the file is rewritten from the current
 * bindings. Parsed joystick entries are cached, so they can be applied again when a controller
 * connects and written back when no joystick map exists.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

using UnityEngine;

using Rewired;
using Rewired.Data;
using Rewired.ComponentControls;

using Engine.IO;


namespace Quavetro.Game.Utils 
{
    public class InputDataStore : UserDataStore
    {
        /// <summary>
        /// Looked up with ReInput.players.GetPlayer; when no such player exists, loading and saving
        /// do nothing.
        /// </summary>
        private const string PlayerID = "Player0";
        /// <summary>
        /// For each controller type, only the first map in this category, layout 0, is read or
        /// written.
        /// </summary>
        private const string CategoryID = "Game";
        private const string SettingsFileName = "InputSettings3.txt";

        /// <summary>
        /// When true, LoadData still reads the whole file and fills joystickSettings, but replaces
        /// no bindings.
        /// </summary>
        public bool ReadOnly { get; set; }

        /// <summary>
        /// A missing file leaves the bindings as they are. LoadData catches its own exceptions, so
        /// Close is still reached after a parse error.
        /// </summary>
        public override void Load()
        {
            string path = PathEx.Combine(Application.dataPath, "Resources", SettingsFileName);
            if (!File.Exists(path)) { return; }
            StreamReader reader = new StreamReader(path);
            LoadData(reader);
            reader.Close();
        }

        public override void LoadControllerData(ControllerType controllerType, int controllerId)
        {
        }

        public override void LoadControllerData(int playerId, ControllerType controllerType, int controllerId)
        {
        }

        public override void LoadInputBehavior(int playerId, int behaviorId)
        {
        }

        public override void LoadPlayerData(int playerId)
        {
        }

        /// <summary>
        /// A newly connected joystick gets the bindings cached by the last load.
        /// </summary>
        protected override void OnControllerConnected(ControllerStatusChangedEventArgs args)
        {
            ApplyJoystickMapping();
        }

        protected override void OnControllerDisconnected(ControllerStatusChangedEventArgs args)
        {
        }

        protected override void OnControllerPreDiscconnect(ControllerStatusChangedEventArgs args)
        {
        }

        /// <summary>
        /// Creating the StreamWriter truncates any existing file, so afterwards the file holds only
        /// what SaveData writes.
        /// </summary>
        public override void Save()
        {
            string path = PathEx.Combine(Application.dataPath, "Resources", SettingsFileName);
            StreamWriter writer = new StreamWriter(path);
            SaveData(writer);
            writer.Close();
        }

        /// <summary>
        /// Load must come first; saving straight away would overwrite the file before its bindings
        /// and joystick cache were read.
        /// </summary>
        protected override void OnInitialize()
        {
            Load();
            Save();
        }

        public override void SaveControllerData(ControllerType controllerType, int controllerId)
        {
        }

        public override void SaveControllerData(int playerId, ControllerType controllerType, int controllerId)
        {
        }

        public override void SaveInputBehavior(int playerId, int behaviorId)
        {
        }

        public override void SavePlayerData(int playerId)
        {
        }

        private void SaveXML(StreamWriter writer)
        {
            if (ReInput.players == null) { return; }

            Player player = ReInput.players.GetPlayer(PlayerID);
            if (player == null) { return; }

            PlayerSaveData saveData = player.GetSaveData(true);

            writer.WriteLine(saveData.inputBehaviorCount);
            foreach (InputBehavior behavior in saveData.inputBehaviors)
            {
                writer.WriteLine(behavior.ToXmlString());
            }

            writer.WriteLine(saveData.joystickMapCount);
            foreach (JoystickMapSaveData joystick in saveData.joystickMapSaveData)
            {
                writer.WriteLine(joystick.joystickMap.ToXmlString());
            }

            writer.WriteLine(saveData.keyboardMapCount);
            foreach (KeyboardMapSaveData keyboard in saveData.keyboardMapSaveData)
            {
                writer.WriteLine(keyboard.keyboardMap.ToXmlString());
            }

            writer.WriteLine(saveData.mouseMapCount);
            foreach (MouseMapSaveData mouse in saveData.mouseMapSaveData)
            {
                writer.WriteLine(mouse.keyboardMap.ToXmlString());
            }
        }

        /// <summary>
        /// Each section needs its count before its entries, so every map is walked twice: once to
        /// count element maps whose action id resolves, and once to write them. Example: five
        /// element maps with one unknown action give the count 4 and four entry lines.
        /// </summary>
        private void SaveData(StreamWriter writer)
        {
            if (ReInput.players == null) { return; }

            Player player = ReInput.players.GetPlayer(PlayerID);
            if (player == null) { return; }

            ControllerMap map = player.controllers.maps.GetFirstMapInCategory(ControllerType.Keyboard, 0, CategoryID);

            int count = 0;
            foreach (ActionElementMap aem in map.AllMaps)
            {
                InputAction action = ReInput.mapping.GetAction(aem.actionId);
                if(action != null)
                {
                    count++;
                }
            }

            writer.WriteLine(count);
            foreach (ActionElementMap aem in map.AllMaps)
            {
                InputAction action = ReInput.mapping.GetAction(aem.actionId);
                if (action != null) 
                { 
                    // Only the key code is stored; LoadData restores it with a positive pole and
                    // no modifier keys.
                    writer.WriteLine(action.name + '|' + aem.keyCode);
                }
            }

            map = player.controllers.maps.GetFirstMapInCategory(ControllerType.Joystick, 0, CategoryID);
            count = 0;
            if(map != null)
            {
                foreach (ActionElementMap aem in map.AllMaps)
                {
                    InputAction action = ReInput.mapping.GetAction(aem.actionId);
                    if (action != null)
                    {
                        count++;
                    }
                }

                writer.WriteLine(count);

                foreach (ActionElementMap aem in map.AllMaps)
                {
                    InputAction action = ReInput.mapping.GetAction(aem.actionId);
                    if (action != null) 
                    {
                        // The enum fields are written by name, which is the form
                        // JoystickMappingData.SetData parses back.
                        writer.WriteLine(action.name + '|' + aem.elementIdentifierId + '|' + aem.elementType + '|' + aem.axisRange + '|' + aem.axisContribution);
                    }
                }
            }
            else
            {
                // With no joystick map, the entries cached by LoadData are written back unchanged,
                // so they survive a save made while no joystick is mapped; with no cache either,
                // the section is just a count of 0.
                if(joystickSettings != null)
                {
                    count = joystickSettings.Length;
                    writer.WriteLine(count);
                    foreach(JoystickMappingData data in joystickSettings)
                    {
                        writer.WriteLine(data.GetData());
                    }
                }
                else
                {
                    writer.WriteLine(count);
                }
            }

            
        }

        private void LoadXML(StreamReader reader)
        {
            if (ReInput.players == null) { return; }
            Player player = ReInput.players.GetPlayer(PlayerID);
            if (player == null) { return; }
            IList<InputBehavior> behaviors = ReInput.mapping.GetInputBehaviors(player.id);

            int count = int.Parse(reader.ReadLine());
            for (int i = 0; i < count; i++)
            {
                string s = reader.ReadLine();
                if (i < behaviors.Count - 1 && !string.IsNullOrEmpty(s))
                {
                    behaviors[i].ImportXmlString(s);
                }
            }

            List<string> data = new List<string>();
            count = int.Parse(reader.ReadLine());
            for (int i = 0; i < count; i++)
            {
                string s = reader.ReadLine();
                if (!string.IsNullOrEmpty(s))
                {
                    data.Add(s);
                }
            }

            player.controllers.maps.AddMapsFromXml(ControllerType.Joystick, 0, data);

            data.Clear();
            count = int.Parse(reader.ReadLine());
            for (int i = 0; i < count; i++)
            {
                string s = reader.ReadLine();
                if (!string.IsNullOrEmpty(s))
                {
                    data.Add(s);
                }
            }
            player.controllers.maps.AddMapsFromXml(ControllerType.Keyboard, 0, data);

            data.Clear();
            count = int.Parse(reader.ReadLine());
            for (int i = 0; i < count; i++)
            {
                string s = reader.ReadLine();
                if (!string.IsNullOrEmpty(s))
                {
                    data.Add(s);
                }
            }
            player.controllers.maps.AddMapsFromXml(ControllerType.Mouse, 0, data);
            
        }

        /// <summary>
        /// One joystick binding as stored in the file, kept so it can be applied to joystick maps
        /// after loading and written out again in the same format.
        /// </summary>
        private class JoystickMappingData
        {
            string actionName;
            int elementId;
            ControllerElementType elementType;
            AxisRange axisRange;
            Pole axisContribution;

            /// <summary>
            /// Expects the five '|'-separated fields that GetData writes, in order. Fewer tokens or
            /// unparseable values throw, and LoadData's catch turns that into a log message.
            /// </summary>
            public void SetData(string s)
            {
                string[] tokens = s.Split('|');
                actionName = tokens[0];
                elementId = int.Parse(tokens[1], CultureInfo.InvariantCulture);
                elementType = (ControllerElementType)System.Enum.Parse(typeof(ControllerElementType), tokens[2]);
                axisRange = (AxisRange)System.Enum.Parse(typeof(AxisRange), tokens[3]);
                axisContribution = (Pole)System.Enum.Parse(typeof(Pole), tokens[4]);
            }

            public string GetData()
            {
                return actionName + '|' + elementId + '|' + elementType + '|' + axisRange + '|' + axisContribution;
                
            }

            /// <summary>
            /// Rebinds the first element map tied to the action name to the stored element, type,
            /// range and pole, keeping its id and action id; actions absent from the map are
            /// skipped.
            /// </summary>
            public void Apply(ControllerMap mapping)
            {
                ActionElementMap aem = mapping.GetFirstElementMapWithAction(actionName);
                if (aem != null)
                {
                    mapping.ReplaceElementMap(aem.id, aem.actionId, axisContribution, elementId, elementType, axisRange, false);
                }
            }
        }

        /// <summary>
        /// Reads the keyboard section and then the joystick section, in file order. Any exception,
        /// such as a malformed line or a missing section, is logged and ends loading, and bindings
        /// replaced before it stay replaced.
        /// </summary>
        private void LoadData(StreamReader reader)
        {
            try
            {
                if (ReInput.players == null) { return; }
                Player player = ReInput.players.GetPlayer(PlayerID);
                if (player == null) { return; }

                // Get Keyboard map
                ControllerMap map = player.controllers.maps.GetFirstMapInCategory(ControllerType.Keyboard, 0, CategoryID);

                // Invariant culture keeps the count parsing independent of the system locale.
                int count = int.Parse(reader.ReadLine(), System.Globalization.NumberStyles.Integer, CultureInfo.InvariantCulture);
                for (int i = 0; i < count; i++)
                {
                    // Lines are read even when ReadOnly is set, so the reader reaches the joystick
                    // section at the right place.
                    string s = reader.ReadLine();
                    string[] tokens = s.Split('|');
                    string actionName = tokens[0];
                    // Enum.Parse accepts the key name that SaveData writes.
                    KeyCode keyCode = (KeyCode)System.Enum.Parse(typeof(KeyCode), tokens[1]);

                    // Replace bindings
                    if (!ReadOnly)
                    {
                        ActionElementMap aem = map.GetFirstElementMapWithAction(actionName);
                        if (aem != null)
                        {
                            map.ReplaceElementMap(aem.id, aem.actionId, Pole.Positive, keyCode, ModifierKeyFlags.None);
                        }
                    }
                }

                // Get Joystick map
                map = player.controllers.maps.GetFirstMapInCategory(ControllerType.Joystick, 0, CategoryID);

                // Replace map
                count = int.Parse(reader.ReadLine(), NumberStyles.Integer, CultureInfo.InvariantCulture);
                // A count of 0 clears the cache, so a later SaveData with no joystick map writes 0
                // and ApplyJoystickMapping does nothing.
                if (count > 0)
                {
                    // The entries are cached whatever ReadOnly is; only applying them to the map
                    // depends on it.
                    joystickSettings = new JoystickMappingData[count];
                    for (int i = 0; i < count; i++)
                    {
                        joystickSettings[i] = new JoystickMappingData();
                        joystickSettings[i].SetData(reader.ReadLine());
                    }

                    if (!ReadOnly && map != null)
                    {
                        for (int i = 0; i < count; i++)
                        {
                            joystickSettings[i].Apply(map);
                        }
                    }
                }
                else
                {
                    joystickSettings = null;
                }

            }
            catch (Exception e)
            {
                Debug.Log(e.Message);
            }

        }

        /// <summary>
        /// Joystick bindings from the last LoadData; null before any load and when that load found
        /// none.
        /// </summary>
        private JoystickMappingData[] joystickSettings;

        /// <summary>
        /// Reapplies the cached entries to the current joystick map. It returns early when there is
        /// no cache, no ReInput player list, no "Player0", or no joystick map in the category.
        /// </summary>
        public void ApplyJoystickMapping()
        {
            if (joystickSettings == null) { return; }
            if (ReInput.players == null) { return; }
            Player player = ReInput.players.GetPlayer(PlayerID);
            if (player == null) { return; }

            ControllerMap map = player.controllers.maps.GetFirstMapInCategory(ControllerType.Joystick, 0, CategoryID);
            if (map == null) { return; }

            foreach (JoystickMappingData data in joystickSettings)
            {
                data.Apply(map);
            }
        }

    }

}

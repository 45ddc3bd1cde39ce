// Stand-in for Rewired.Data.UserDataStore and the Rewired namespaces the game imports without using a member (Rewired input system).
using System;
using UnityEngine;

namespace Rewired.Data
{
	// Base of the game's saved-bindings component; the InputManager beside it calls Initialize on wake.
	public abstract class UserDataStore : MonoBehaviour
	{
		internal void Initialize()
		{
			ReInput.ControllerConnectedEvent += OnControllerConnected;
			OnInitialize();
		}

		public abstract void Save();
		public abstract void SaveControllerData(int thePlayerId, ControllerType theControllerType, int theControllerId);
		public abstract void SaveControllerData(ControllerType theControllerType, int theControllerId);
		public abstract void SavePlayerData(int thePlayerId);
		public abstract void SaveInputBehavior(int thePlayerId, int theBehaviorId);
		public abstract void Load();
		public abstract void LoadControllerData(int thePlayerId, ControllerType theControllerType, int theControllerId);
		public abstract void LoadControllerData(ControllerType theControllerType, int theControllerId);
		public abstract void LoadPlayerData(int thePlayerId);
		public abstract void LoadInputBehavior(int thePlayerId, int theBehaviorId);
		protected abstract void OnInitialize();
		protected abstract void OnControllerConnected(ControllerStatusChangedEventArgs theArgs);
		protected abstract void OnControllerPreDiscconnect(ControllerStatusChangedEventArgs theArgs);
		protected abstract void OnControllerDisconnected(ControllerStatusChangedEventArgs theArgs);
	}
}

namespace Rewired.Data.Mapping
{
	// Holder for the namespace (imported by the generated RewiredConsts.cs); no member is used.
	public class HardwareJoystickMap
	{
	}
}

namespace Rewired.ComponentControls
{
	// Holder for the namespace; no member is used.
	public class ComponentController : MonoBehaviour
	{
	}
}

namespace Rewired.Integration.UnityUI
{
	// Holder for the namespace; no member is used.
	public class RewiredStandaloneInputModule : MonoBehaviour
	{
	}
}

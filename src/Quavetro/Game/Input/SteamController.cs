/*
 * Wraps the Steamworks controller API for the first connected Steam controller. Initilaize
 * resolves one digital action handle per Button value, and Update refreshes the list of connected
 * controllers and activates the named action set once a controller appears. GetButon then reads
 * state from controller 0 through those handles. While Steam is not initialized every method does
 * nothing.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Steamworks;

namespace Quavetro.Game.Input
{
	public class SteamController
	{
		private int mControllerCount;
        /// <summary>
        /// Indexed by the Button value cast to int; filled in Initilaize.
        /// </summary>
        private readonly ControllerDigitalActionHandle_t[] mDigitalMap = new ControllerDigitalActionHandle_t[27];
	    private readonly ControllerHandle_t[] mControllers = new ControllerHandle_t[16];
	    private ControllerActionSetHandle_t mActionSet;
	    private bool mInitilized;
        
	    public const string ActionSetName = "InGameControls";
		
		public void Initilaize()
		{
		    if(SteamManager.Initialized == false)
                return;

            mInitilized = Steamworks.SteamController.Init();
            if(mInitilized)
            {
                int aMapSise = mDigitalMap.Length;                
                for(int i = 0; i < aMapSise; ++i)
                {
                    mDigitalMap[i] = Steamworks.SteamController.GetDigitalActionHandle(((Button)i).ToString());
                }
            }
		}
		
		public void Dispose()
		{
            if(SteamManager.Initialized == false)
                return;
		    
            Steamworks.SteamController.Shutdown();
		}

		public void Update(float theDelta)
		{
		    if(SteamManager.Initialized == false)
                return;
            
            mControllerCount = Steamworks.SteamController.GetConnectedControllers(mControllers);
		    // The handle is looked up only while it is still zero, so activation happens once, and
		    // a failed lookup is retried on the next Update.
		    if(mControllerCount > 0 && (ulong)mActionSet == 0)
		    {
                mActionSet = Steamworks.SteamController.GetActionSetHandle(ActionSetName);
			    if((ulong)mActionSet > 0)
			    {				    
                    Steamworks.SteamController.ActivateActionSet(mControllers[0], mActionSet);
			    }
			}
		}
		
		public bool GetButon(Button theButon)
		{
		    if(SteamManager.Initialized == false || mControllerCount == 0)
                return false;
            
            // Only the first controller is read, even when several are connected.
            ControllerDigitalActionData_t aData = Steamworks.SteamController.GetDigitalActionData(mControllers[0], mDigitalMap[(int)theButon]);
            return aData.bState != 0;

		}
		
		public bool IsConnected()
		{
		    return mControllerCount > 0;
		}
	}
}

/*
 * Dialog that records whether the player chose to join or create a multiplayer session and then
 * closes itself; callers read the choice through Result.
 */
namespace Quavetro.Game.UI.Forms
{
    using Engine.UI.Forms;

    public class StartMultiplayerDialog : Form
    {
        #region Constants

        public const string PrefabName = "StartMultiplayer";

        #endregion

        #region Fields

        /// <summary>
        /// Starts at the enum default, Cancel, and is changed only by PressJoin or PressCreate, so
        /// on an instance where neither was pressed Result stays Cancel.
        /// </summary>
        public Results mResult;

        #endregion

        #region Properties

        public Results Result
        {
            get
            {
                return mResult;
            }
        }

        #endregion

        #region Public and override methods

        public void PressJoin()
        {
            mResult = Results.Join;

            DeactivateSelf();
        }

        public void PressCreate()
        {
            mResult = Results.Create;

            DeactivateSelf();
        }

        #endregion

        #region Enums

        public enum Results
        {
            Cancel = 0,
            Join = 1,
            Create = 2
        }

        #endregion
    }
}

/*
 * Keeps at most one loading screen object in a static field. Show hides any previous one, creates
 * the LoadingBack instance through Utility.CreateInstance, keeps it across scene loads and picks a
 * random picture. Hide destroys it.
 */
namespace Quavetro.Game.Gui
{
	using Quavetro.Game.Utils;
	using UnityEngine;

	public class LoadingTextureScreen : MonoBehaviour
    {
        #region Fields

        public Transform leftTexture;
        public Transform rightTexture;
        static GameObject screen = null;
        #endregion

        public void SelectRandomTexture()
        {
			if (leftTexture != null)
			{
				LoadingTexture lt = leftTexture.GetComponent<LoadingTexture> ();
				if (lt != null)
				{
					// Integer Random.Range excludes the upper bound, so index is in [0, Length),
					// and the same index goes to the right texture so both sides match. With an
					// empty array the index is 0 and Selectexture ignores it.
					int index = Random.Range(0, lt.textures.Length);
					lt.Selectexture (index);
					if (rightTexture != null)
					{
						lt = rightTexture.GetComponent<LoadingTexture> ();
						if (lt != null)
						{
							lt.Selectexture (index);
						}
					}
				}
			}
        }

        public static void Show()
        {
	        Hide();
	        var aScreenObject = "LoadingBack";
	        screen = Utility.CreateInstance(aScreenObject);

            if (screen != null)
            {
                screen.name = aScreenObject;
                DontDestroyOnLoad(screen);
                var aScreen = screen.GetComponentInChildren<LoadingTextureScreen>();
                if( aScreen != null )
                    aScreen.SelectRandomTexture();
            	
            }
        }

        public static void Hide()
        {
            if (screen != null)
            {
                Destroy(screen);
                screen = null;
            }
        }
    }
}

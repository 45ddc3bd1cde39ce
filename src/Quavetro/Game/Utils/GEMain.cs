/*
 * Runs the game editor's screen using Unity's immediate-mode GUI. There is a system bar along the
 * top, a left panel listing the top-level editors, and a right panel that calls
 * systemEditor.onDrawEditor when it is set. Awake publishes the two skins in static fields that
 * other editors read, works out every layout rect once from the screen size, and builds the editor
 * list. Each editor is given the same systemEditor as activeEditor, so they all share it. OnGUI
 * then draws the system, main and editor panels in that order every frame.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Engine.Common;
using Engine.Graphics;
using Quavetro.Game.Base;
using Quavetro.Game.GameEditor;

namespace Quavetro.Game.Utils
{
    public partial class GEMain : MonoBehaviour
	{
        public Color backColor;

        public Font font;
        public GUISkin mainSkin;
        public GUISkin mainButtons;

        /// <summary>
        /// These are static so that editors such as GEList can reach them through
        /// GEMain.buttonsSkin. They stay null until Awake has run.
        /// </summary>
        public static GUISkin skin;
        public static GUISkin buttonsSkin;

        private const bool IS_SHOW_PASSWORD = false;

        private const int SYSTEM_AREA_HEIGHT = 40;
        private const int MAIN_AREA_WIDTH = 300;
        private const int BUTTON_HEIGHT = 25;
        private const int BUTTON_WIDTH = 150;
        private const int X_SPACE = 5;
        private const int Y_SPACE = 5;

        /// <summary>
        /// Chooses between the start panel and the password panel in the system bar.
        /// </summary>
        private bool isCorrect;
        private Rect screenSize;
        private Rect workArea;
        private Rect mainArea;
        private Rect editorArea;
        private Rect systemArea;
        private Rect gameButton;
        private Rect exitButton;
        private Rect reloadButton;
        private Rect infoLabel;
        public string correctPassword = "usb";
        private string password = "enter_password";

        GEBase systemEditor = new GEBase("system");
        List<GEBase> editors = new List<GEBase>();

        /// <summary>
        /// Clearing the list first means repeated calls do not add editors twice. When the flag is
        /// false the list is left empty. The order of the Add calls sets the order in the main
        /// panel.
        /// </summary>
        private void SetEditors(bool isCorrect)
        {
            editors.Clear();

            if(isCorrect)
            {
                editors.Add(new GEBalance("Loader"));
                editors.Add(new GERpgs("RPGS"));
                editors.Add(new GEStaff("Staff"));
                editors.Add(new GELands("Lands"));
                editors.Add(new GEFaunaUnion("Fauna"));
                editors.Add(new GEFloraUnion("Flora"));
                editors.Add(new GEBuildingUnion("Buildings"));
                editors.Add(new GEDungeonUnion("Dungeons"));
                editors.Add(new GEItemUnion("Items"));
                editors.Add(new GERecipes("Recipes"));
                editors.Add(new GEAudio("Audio"));
                editors.Add(new GEQuestUnion("Quests"));
                editors.Add(new GEAchievments("Achievements"));
                editors.Add(new GEOther("Other"));
                editors.Add(new GEDayCycle("Day Cycle"));
            }

            foreach(var theEditor in editors)
            {
                // All editors point at one shared systemEditor, whose onDrawEditor the editor
                // panel calls.
                theEditor.activeEditor = systemEditor;
            }
        }

        public virtual void Awake()
        {
            // Starting as true shows the start panel and builds the full editor list straight
            // away.
            isCorrect = true;

            skin = mainSkin;
            buttonsSkin = mainButtons;

            // Passing false here makes the system cursor visible for the editor. Start game passes
            // true, which hides it.
            SetActiveGameCursor(false);

            // The rects are computed only here, from the screen size at Awake.
            SetSystemRects();
            SetSystemButtons();

            SetEditors(isCorrect);
        }

        public virtual void Start()
        {
            if (Camera.main != null)
            {
                Camera.main.backgroundColor = backColor;
            }
        }

        private void SetActiveGameCursor(bool isShow)
        {
            Cursor.visible = !isShow;
        }

        private void SetSystemRects()
        {
             // Example on a 1280x720 screen: systemArea is (5,5,1270,40); workArea begins at y 50
             // with a height of 665; mainArea is 300 wide at x 5; editorArea starts at x 310 and
             // is 965 wide.
             screenSize = new Rect(0, 0, Screen.width, Screen.height);

             systemArea = new Rect(X_SPACE, Y_SPACE, screenSize.width - X_SPACE * 2, SYSTEM_AREA_HEIGHT);

             workArea = new Rect(X_SPACE, systemArea.height + Y_SPACE * 2, screenSize.width - X_SPACE * 2, screenSize.height - systemArea.height - Y_SPACE * 3);

             mainArea = new Rect(workArea.x, workArea.y, MAIN_AREA_WIDTH, workArea.height);

             editorArea = new Rect(mainArea.x + MAIN_AREA_WIDTH + X_SPACE, workArea.y, workArea.width - MAIN_AREA_WIDTH - X_SPACE, workArea.height);
        }

        private void SetSystemButtons()
        {
            // Buttons sit 5 pixels inside the system bar. On a 1280-wide screen, gameButton is at
            // x 10 and 150 wide, reloadButton is at x 165 and 300 wide, infoLabel is at x 470, and
            // exitButton is right-aligned at x 1120.
            float theVerticalPosition = systemArea.y + Y_SPACE;
            float theWidth = BUTTON_WIDTH;
            float theHeight = BUTTON_HEIGHT;
            float x = systemArea.x + X_SPACE;
            gameButton = new Rect(x, theVerticalPosition, theWidth, theHeight);

            x = gameButton.x + gameButton.width + X_SPACE;
            reloadButton = new Rect(x, theVerticalPosition, theWidth * 2, theHeight);

            x = reloadButton.x + reloadButton.width + X_SPACE;
            infoLabel = new Rect(x, theVerticalPosition, theWidth * 2, theHeight);

            x = systemArea.x + systemArea.width - X_SPACE - theWidth;
            exitButton = new Rect(x, theVerticalPosition, theWidth, theHeight);
        }

        public virtual void OnGUI()
        {
            // The font has to be set before anything is drawn in this OnGUI pass.
            UnityEngine.GUI.skin.font = font;

            DrawGUI();       
        }

        public virtual void DrawGUI()
        {
            DrawSystemPanel();

            DrawMainPanel();

            DrawEditorPanel();
        }

        public virtual void DrawEditorPanel()
        {
            GUI.Box(editorArea, string.Empty);

            float x = editorArea.x + X_SPACE;
            float y = editorArea.y + Y_SPACE;
            float width = editorArea.width - X_SPACE * 2;
            float height = editorArea.height - Y_SPACE * 2;

            GUILayout.BeginArea(new Rect(x, y, width, height));
            
            editorPanelScrollPosition = GUILayout.BeginScrollView(editorPanelScrollPosition);

            // The editor panel only draws content when a delegate has been set on the shared
            // systemEditor.
            if(systemEditor.onDrawEditor != null)
            {
                systemEditor.onDrawEditor();
            }

            GUILayout.EndScrollView();

            GUILayout.EndArea();
        }

        public virtual void DrawMainPanel()
        {
            GUI.Box(mainArea, string.Empty);

            float x = mainArea.x + X_SPACE;
            float y = mainArea.y + Y_SPACE;
            float width = mainArea.width - X_SPACE * 2;
            float height = mainArea.height - Y_SPACE * 2;
            GUILayout.BeginArea(new Rect(x, y, width, height));
            mainPanelScrollPosition = GUILayout.BeginScrollView(mainPanelScrollPosition);
                 
                foreach (GEBase theEditor in editors)
                {
                    // These per-editor counters are reset to 0 before every DrawMain, so their
                    // numbering starts again on each GUI pass.
                    theEditor.popupNumber = 0;
                    theEditor.selectNumber = 0;
                    theEditor.ComboBoxLastId = 0;
                    theEditor.DrawMain(mainButtons.button);
                    GUILayout.Space(5);
                }

            GUILayout.EndScrollView();

            GUILayout.EndArea();
        }

        public virtual void DrawSystemPanel()
        {
            GUI.Box(systemArea, string.Empty);

            if(isCorrect)
            {
                DrawStartPanel();
            }
            else
            {
                DrawPasswordPanel();
            }

            if(GUI.Button(exitButton, "Quit", mainButtons.button))
            {
                Application.Quit();
            }

            string theTooltip = string.Empty;
            GUI.Label(infoLabel, theTooltip);
        }

        /// <summary>
        /// The password text field reuses the reloadButton rect. A matching password sets the flag
        /// and rebuilds the editor list.
        /// </summary>
        private void DrawPasswordPanel()
        {
            if(GUI.Button(gameButton, "Check pass", mainButtons.button))
            {
                if(correctPassword == password)
                {
                    isCorrect = true;
                    SetEditors(isCorrect);
                }
            }

            password = UnityEngine.GUI.TextField(reloadButton, password, mainSkin.textField);
        }

        private void DrawStartPanel()
        {
            // Hides the system cursor before switching to the Logo location.
            if(GUI.Button(gameButton, "Start game", mainButtons.button))
            {
                SetActiveGameCursor(true);
                Kernel.SceneLoader.SwitchToScene(Location.Logo);
            }
            
            if(GUI.Button(reloadButton, "Reload", mainButtons.button))
            {
                // Reloads the balance data, then loads the scene for the DEV location by name.
                Kernel.GameBalance.Load(null);
                SceneManager.LoadScene(Locations.GetName(Location.DEV));
            }
        }
    }
}

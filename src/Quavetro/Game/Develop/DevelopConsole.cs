/*
 * Developer overlay that survives scene loads. It draws IMGUI buttons in the bottom-right corner:
 * exit, a toggle that shows more, a grid of named scenes to jump to, and a stopwatch drawn at the
 * bottom left. It also shows an FPS and frame-time readout in a TextMesh child that is created the
 * first time a reading is ready. Update counts frames and advances the stopwatch; OnGUI draws the
 * buttons and handles clicks, so the counting is kept out of OnGUI, which can run more than once
 * per frame.
 */
using Engine.Components;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Quavetro.Game.Develop
{
    public class DevelopConsole : MonoBehaviour
    {
        private TextMesh guiTexts;
        private GameObject fpsLabel;
        /// <summary>
        /// Real-time start of the current FPS sampling window; frames counts the Update calls since
        /// then.
        /// </summary>
        private double lastInterval;
        private int frames = 0;
        private float timeNow;
        private float fps;
        private float ms;
        private Font fnt;

        /// <summary>
        /// Length of an FPS sampling window in real seconds.
        /// </summary>
        private float updateInterval = 1f;
        /// <summary>
        /// h and w are the height and width of a button in pixels.
        /// </summary>
        private const float h = 25f;
        private const float w = 80f;

        private bool isShow = false;
        private bool show_scenes = false;
        /// <summary>
        /// Caption of the show/hide toggle: "^" when collapsed, "..." when expanded.
        /// </summary>
        private string str = "^";
        private string teleportOnOff = "off";
        private string buttonText = string.Empty;
        private string tOffOn = "off";
        /// <summary>
        /// Elapsed stopwatch seconds.
        /// </summary>
        private float dt;
        private bool isPlayTimer;
        private bool showTimer;

        private void Awake()
        {
            // Keeps the console alive through the scene loads its own buttons trigger.
            DontDestroyOnLoad(gameObject);
        }

        private void Start()
        {
            // Font for the FPS label, whose material initGuiLabel also uses.
            fnt = Resources.Load("GameText/Fonts/DIABLO_R") as Font;
            lastInterval = Time.realtimeSinceStartup;
            frames = 0;
        }

        private void Update()
        {
            drawIndicatorFPS();

            Timer();
        }

        private void OnGUI()
        {
            // Teleport and Timer appear only when expanded; the else-if means at most one of the
            // two toggles per GUI event.
            if (isShow)
            {
                if (GUI.Button(BtnRect(4), "Teleport: " + teleportOnOff))
                {
                    show_scenes = !show_scenes;
                    
                    if (show_scenes)
                        teleportOnOff = "on";
                    else
                        teleportOnOff = "off";
                }
                else if (GUI.Button(BtnRect(3), "Timer: " + tOffOn))
                {
                    showTimer = !showTimer;
                    if (showTimer)
                        tOffOn = "on";
                    else
                        tOffOn = "off";
                }

                // In BtnRect(row, col) the first number is the row counted up from the bottom and
                // the second is how many columns to the left; scenes are loaded by name.
                if (show_scenes)
                {
                    if (GUI.Button(BtnRect(1, 1), "Logo"))
                        SceneManager.LoadScene("Logo");
                    else if (GUI.Button(BtnRect(1, 2), "MainMenu"))
                        SceneManager.LoadScene("MainMenu");
                    else if (GUI.Button(BtnRect(1, 3), "MainMap"))
                        SceneManager.LoadScene("MainMap");

                    else if (GUI.Button(BtnRect(2, 1), "Town"))
                        SceneManager.LoadScene("Town");
                    else if (GUI.Button(BtnRect(2, 2), "Shop"))
                        SceneManager.LoadScene("Shop");
                    else if (GUI.Button(BtnRect(2, 3), "Arena"))
                        SceneManager.LoadScene("Arena");
                    else if (GUI.Button(BtnRect(2, 4), "Altar"))
                        SceneManager.LoadScene("Altar");

                    else if (GUI.Button(BtnRect(3, 1), "Siberia"))
                        SceneManager.LoadScene("Siberia");
                    else if (GUI.Button(BtnRect(3, 2), "Stone"))
                        SceneManager.LoadScene("Stone");
                    else if (GUI.Button(BtnRect(3, 3), "Swamp"))
                        SceneManager.LoadScene("Swamp");
                    else if (GUI.Button(BtnRect(3, 4), "Forest"))
                        SceneManager.LoadScene("Forest");

                    else if (GUI.Button(BtnRect(4, 1), "MiniSiberia"))
                        SceneManager.LoadScene("MiniSiberia");
                    else if (GUI.Button(BtnRect(4, 2), "MiniStone"))
                        SceneManager.LoadScene("MiniStone");
                    else if (GUI.Button(BtnRect(4, 3), "MiniSwamp"))
                        SceneManager.LoadScene("MiniSwamp");
                    else if (GUI.Button(BtnRect(4, 4), "MiniForest"))
                        SceneManager.LoadScene("MiniForest");

                    else if (GUI.Button(BtnRect(5, 1), "Workshop"))
                        SceneManager.LoadScene("WorkshopSiberia");

                    else if (GUI.Button(BtnRect(6, 1), "Dungeon"))
                        SceneManager.LoadScene("DungeonTesting");
                }
            }

            // Exit and the expand toggle are always drawn in the two bottom rows of the rightmost
            // column.
            if (GUI.Button(BtnRect(1), "Exit Game"))
                Application.Quit();
            else if (GUI.Button(BtnRect(2), str))
            {
                isShow = !isShow;
                if (isShow)
                    str = "...";
                else
                    str = "^";
            }

            if (showTimer)
            {
                // Timer
                if (GUI.Button(new Rect(10, Screen.height - 100, 120, 50), getTimerText()))
                {
                    isPlayTimer = !isPlayTimer;
                }
                else if (GUI.Button(new Rect(10, Screen.height - 40, 120, 30), "Restart Timer"))
                {
                    dt = 0;
                    isPlayTimer = false;
                }
            }

        }

        private string getTimerText()
        {
            // Caption is the next action on one line and the elapsed seconds with two decimals on
            // the next, for example "Stop Timer" over "12.34" and the suffix.
            return buttonText + "\n" + dt.ToString("f2") + " с.";
        }

        /// <summary>
        /// Adds scaled deltaTime, so the stopwatch stands still while the time scale is zero; the
        /// caption is reset every frame.
        /// </summary>
        private void Timer()
        {
            if (isPlayTimer)
            {
                dt += Time.deltaTime;
                buttonText = "Stop Timer";
            }
            else
            {
                buttonText = "Start Timer";
            }
        }
        private Rect BtnRect(int num)
        {
            return BtnRect(num, 0);
        }

        /// <summary>
        /// Columns are 84 pixels apart (80 plus a 5% gap) and rows 29 pixels apart. Example on
        /// 1920x1080: BtnRect(2, 0) is at x 1836, y 1022, and BtnRect(1, 1) is at x 1752, y 1051.
        /// </summary>
        private Rect BtnRect(int num, int offset)
        {
            return new Rect(Screen.width - (w + w * 0.05f) - offset * (w + w * 0.05f), Screen.height - (h + 4f) * num, w, h);
        }

        /// <summary>
        /// Uses realtimeSinceStartup, so the readout ignores the time scale. Once more than a
        /// second has passed, it averages over the window and starts a new one.
        /// </summary>
        public void drawIndicatorFPS()
        {
            frames++;
            timeNow = Time.realtimeSinceStartup;

            if (timeNow > lastInterval + updateInterval)
            {
                initGuiLabel();
                calculate();
                setFormatLabel("f1");
                frames = 0;
                lastInterval = timeNow;
            }
        }

        private void initGuiLabel()
        {
            if (fpsLabel == null)
            {
                fpsLabel = new GameObject("[FPS]");
                fpsLabel.transform.parent = transform;
                fpsLabel.AddComponent(typeof(TextMesh));
                fpsLabel.layer = 8;
                fpsLabel.GetComponent<TextMesh>().fontSize = 20;
                fpsLabel.GetComponent<TextMesh>().characterSize = 0.1f;
                fpsLabel.GetComponent<TextMesh>().GetComponent<Renderer>().material = fnt.material;
                fpsLabel.GetComponent<TextMesh>().font = fnt;
                fpsLabel.GetComponent<TextMesh>().richText = true;
                fpsLabel.GetComponent<TextMesh>().anchor = TextAnchor.UpperLeft;
                fpsLabel.GetComponent<TextMesh>().color = Color.green;
                guiTexts = fpsLabel.GetComponent<TextMesh>();
            }
        }

        /// <summary>
        /// Example: 120 frames over 1.0 s gives 120 fps and 8.3 ms. The Max guard keeps the ms
        /// division finite when fps is 0.
        /// </summary>
        private void calculate()
        {
            fps = (float)(frames / (timeNow - lastInterval));
            ms = 1000.0f / Mathf.Max(fps, 0.00001f);
        }

        private void setFormatLabel()
        {
            guiTexts.text = fps.ToString("f1") + " fps\n" + ms.ToString("f1") + " ms ";
        }

        private void setFormatLabel(string format)
        {
            guiTexts.text = fps.ToString(format) + " fps\n" + ms.ToString(format) + " ms ";
        }
    }
}

/*
 * Editor panel that manages named balance versions. Each version is a folder under the
 * streaming-assets balance folder, and BalanceSettings keeps the list of names. DrawTop draws
 * buttons to duplicate, export, delete and rename the current version; most of them change the
 * folders on disk and the name list and then Save, while export only copies files. DrawUI picks
 * the current version from a popup and derives its name from the chosen index. DirectoryCopy is
 * the file-copy helper used by duplicate and export.
 */
using Quavetro.Game.Settings;
using Engine.IO;
using System.IO;
using UnityEngine;

namespace Quavetro.Game.Utils
{
    public class GEBalance : GEEditor
    {
        private BalanceSettings mBalanceData;
        /// <summary>
        /// Text shown in the rename field; it is re-read from Field on each draw, so it holds the
        /// typed value between frames.
        /// </summary>
        private string mNewBalanceName = "test_0";

        public GEBalance(string name) : base(name)
        {
            mBalanceData = Kernel.GameBalance.Balances;
        }

        public override void Load()
        {
            mBalanceData.Load(null);
        }

        public override void Save()
        {
            mBalanceData.Save();
        }

        public override void DrawTop()
        {
            GUILayout.BeginHorizontal();
            if(GUILayout.Button("Load " + mBalanceData.CurrBalanceName, GEMain.buttonsSkin.button)) {
                mBalanceData.Save();
            }

            if(GUILayout.Button("Duplicate " + mBalanceData.CurrBalanceName, GEMain.buttonsSkin.button)) {
                // The copy goes into the current name plus "Copy", so "test_0" becomes
                // "test_0Copy". Duplicating again copies into the same folder and overwrites its
                // files.
                DirectoryCopy(
                    PathEx.Combine(Application.streamingAssetsPath, Kernel.Paths.Get("GAME_BALANCE_FOLDER"), mBalanceData.CurrBalanceName),
                    PathEx.Combine(Application.streamingAssetsPath, Kernel.Paths.Get("GAME_BALANCE_FOLDER"), mBalanceData.CurrBalanceName+"Copy"));
                // The Contains check keeps the name list from gaining a second "…Copy" entry when
                // duplicating again.
                if (!mBalanceData.Balances.Contains(mBalanceData.CurrBalanceName+"Copy"))
                    mBalanceData.Balances.Add(mBalanceData.CurrBalanceName+"Copy");
                mBalanceData.Save();
            }
            GUILayout.EndHorizontal();

            GUILayout.BeginHorizontal();
            if(GUILayout.Button("Export " + mBalanceData.CurrBalanceName, GEMain.buttonsSkin.button)) {
                string path = PathEx.Combine(Application.streamingAssetsPath, Kernel.Paths.Get("GAME_BALANCE_FOLDER"), mBalanceData.CurrBalanceName);
                if(Directory.Exists(path)) {
                    // The export target is an ExportBalance folder inside the parent of
                    // Application.dataPath, with a subfolder for the balance name. Nothing is
                    // exported if the source folder is missing.
                    string destinationPath = PathEx.Combine(Directory.GetParent(Application.dataPath).FullName, "ExportBalance");
                    destinationPath = PathEx.Combine(destinationPath, mBalanceData.CurrBalanceName);
                    DirectoryCopy(path, destinationPath);
                }
            }

            // Because of &&, the button is always drawn, but deletion only runs when more than one
            // balance exists, so the list never empties and Balances[0] below is valid.
            if(GUILayout.Button("Delete " + mBalanceData.CurrBalanceName, GEMain.buttonsSkin.button) && mBalanceData.Balances.Count > 1) {
                string path = PathEx.Combine(Application.streamingAssetsPath, Kernel.Paths.Get("GAME_BALANCE_FOLDER"), mBalanceData.CurrBalanceName);
                if(Directory.Exists(path)) {
                    Directory.Delete(path, true);
                }
                int index = mBalanceData.Balances.IndexOf(mBalanceData.CurrBalanceName);
                // Removes only the current entry, then resets the selection to the first remaining
                // balance.
                mBalanceData.Balances.RemoveRange(index, 1);
                mBalanceData.CurrBalanceName = mBalanceData.Balances[0];
                mBalanceData.CurrBalanceIndex = 0;
                mBalanceData.Save();
            }
            GUILayout.EndHorizontal();

            GUILayout.BeginHorizontal();
            if(GUILayout.Button("Rename " + mBalanceData.CurrBalanceName + " to", GEMain.buttonsSkin.button)) {
                string path1 = PathEx.Combine(Application.streamingAssetsPath, Kernel.Paths.Get("GAME_BALANCE_FOLDER"), mBalanceData.CurrBalanceName);
                string path2 = PathEx.Combine(Application.streamingAssetsPath, Kernel.Paths.Get("GAME_BALANCE_FOLDER"), mNewBalanceName);
                // Directory.Move throws if the source is missing or the target already exists,
                // which stops the handler before the list is changed.
                Directory.Move(path1, path2);
                int index = mBalanceData.Balances.IndexOf(mBalanceData.CurrBalanceName);
                // Replaces the name in place, so its position in the list stays the same.
                // CurrBalanceName is not set here; DrawUI re-derives it from the index on the next
                // draw.
                mBalanceData.Balances[index] = mNewBalanceName;
                mBalanceData.Save();
            }
            mNewBalanceName = Field(string.Empty, mNewBalanceName);
            GUILayout.EndHorizontal();
        }

        public override void DrawUI()
        {
            base.DrawUI();

            ++IndentLevel;
            mBalanceData.CurrBalanceIndex = Popup("Select balance version",
                mBalanceData.CurrBalanceIndex, mBalanceData.Balances.ToArray(), true, 30);
            // The name is recomputed from the index on every draw, which keeps the two in step.
            mBalanceData.CurrBalanceName = mBalanceData.Balances[mBalanceData.CurrBalanceIndex];
            --IndentLevel;
        }
        /// <summary>
        /// Copies only the files directly inside the source folder, not its subfolders, and
        /// overwrites files that already exist. It throws DirectoryNotFoundException when the
        /// source is absent.
        /// </summary>
        private void DirectoryCopy(string sourceDirName, string destDirName)
        {
            // Get information about the source directory
            var dir = new DirectoryInfo(sourceDirName);
            // Check if the source directory exists
            if (!dir.Exists)
                throw new DirectoryNotFoundException("Source directory does not exist or could not be found: " + sourceDirName);

            // Create the destination directory
            if (!Directory.Exists(destDirName))
            {
                Directory.CreateDirectory(destDirName);
            }

            // Get the files in the source directory and copy to the destination directory
            FileInfo[] files = dir.GetFiles();
            foreach (FileInfo file in files)
            {
                string temppath = System.IO.Path.Combine(destDirName, file.Name);
                file.CopyTo(temppath, true);
            }
        }
    }
}

/*
 * Packs textures into one rectangle by splitting space as a binary tree: each AtlasNode covers a
 * region, and Insert puts an image in the first free leaf that fits, leaving a gap set by Borders
 * between neighbours. SpriteData records a named rectangle inside the result. BuildPackerData
 * keeps a project name and four paths in a five-line text file under streaming assets; Load reads
 * the lines in the same order that Save writes them.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using System.IO;
using Object = UnityEngine.Object;

namespace Quavetro.DragonTools
{
    public class AtlasNode
    {
        /// <summary>
        /// Both slots are null for a leaf and both are set once Insert splits the node, so a node
        /// never holds an image and children at the same time.
        /// </summary>
        public AtlasNode[] child;
        public Rect rect;
        public Texture2D image;

        public AtlasNode(int x, int y, int width, int height)
        {
            rect = new Rect(x, y, width, height);
            child = new AtlasNode[2];
            child[0] = null;
            child[1] = null;
            image = null;
        }

        public bool IsLeaf()
        {
            return child[0] == null && child[1] == null;
        }

        /// <summary>
        /// Searches depth-first, left child before right, and returns the leaf that now holds the
        /// image, or null when no free space fits it. A larger free leaf is split along the axis
        /// with more space left over: child[0] gets exactly the image's width or height, and
        /// child[1] gets the rest after the border gap. Insert then recurses into child[0] until
        /// the sizes match exactly. Example: a 256×256 leaf, a 64×32 image and borders summing to 2
        /// each way give dw=190 and dh=222, so the split is 256×32 plus 256×222 starting 34 lower.
        /// </summary>
        public AtlasNode Insert(Texture2D image, Borders borders)
        {
            if (!IsLeaf())
            {
                var vResult = child[0].Insert(image, borders);
                if (vResult != null)
                    return vResult;

                return child[1].Insert(image, borders);
            }

            if (this.image != null)
                return null;

            if (image.width > rect.width || image.height > rect.height)
                return null;

            // The exact-size test ignores borders, because the gap is kept only by where the
            // sibling child[1] begins.
            if (image.width == rect.width && image.height == rect.height)
            {
                this.image = image;
                return this;
            }

            var dw = (int)rect.width - image.width - borders.width;
            var dh = (int)rect.height - image.height - borders.height;
            if (dw > dh)
            {
                child[0] = new AtlasNode((int)rect.x, (int)rect.y, image.width, (int)rect.height);
                child[1] = new AtlasNode((int)rect.x + image.width + borders.width, (int)rect.y, (int)rect.width - image.width - borders.width, (int)rect.height);
            }
            else
            {
                child[0] = new AtlasNode((int)rect.x, (int)rect.y, (int)rect.width, image.height);
                child[1] = new AtlasNode((int)rect.x, (int)rect.y + image.height + borders.height, (int)rect.width, (int)rect.height - image.height - borders.height);
            }
            return child[0].Insert(image, borders);
        }
    }

    public class Borders
    {
        public int left;
        public int right;
        public int top;
        public int bottom;
        bool isRepeat = false;
        public int repeatSize = 1;

        public Borders()
        {
            left = right = top = bottom = 0;
        }

        public Borders(int l, int r, int t, int b)
        {
            left = l;
            right = r;
            top = t;
            bottom = b;
        }

        public bool IsRepeat
        {
            get { return isRepeat; }
            // Turning repeat on overwrites all four sides with 1 + repeatSize, so repeatSize must
            // be set before this. With the default of 1, each side becomes 2 and width and height
            // become 4. Turning repeat off leaves the sides unchanged.
            set
            {
                isRepeat = value;
                if (isRepeat) left = right = top = bottom = 1 + repeatSize;
            }
        }

        public int width { get { return left + right; } }

        public int height { get { return top + bottom; } }
    }

    public class SpriteData
    {
        private string name;
        private int x;
        private int y;
        private int w;
        private int h;

        public SpriteData(string name, int x, int y, int w, int h)
        {
            this.name = name;
            this.x = x;
            this.y = y;
            this.w = w;
            this.h = h;
        }

        public Rect GetRect()
        {
            return new Rect(x, y, w, h);
        }

        public string GetName()
        {
            return this.name;
        }
    }

    public class BuildPackerData
    {
        /// <summary>
        /// This is a struct held in a field, so Load can assign its members in place.
        /// </summary>
        public ProjectPaths projectPath;

        public string projectName = string.Empty;

        public BuildPackerData()
        {
            projectPath = new ProjectPaths();
        }

        /// <summary>
        /// Reads project name, bundles, build, winRar and server in that order, and turns each
        /// forward slash in the paths into a backslash. The file needs at least five lines, because
        /// ReadLine returns null for a missing line. If the file is absent nothing changes, and the
        /// method returns true in every case.
        /// </summary>
        public bool Load()
        {
            string vFilePath = Application.streamingAssetsPath + "/GameData/Version/settings.txt";
            if (File.Exists(vFilePath))
            {
                using (StreamReader reader = new StreamReader(vFilePath))
                {
                    projectName = reader.ReadLine();
                    projectPath.bundles = reader.ReadLine();
                    projectPath.bundles = projectPath.bundles.Replace("/", "\\");
                    projectPath.build = reader.ReadLine();
                    projectPath.build = projectPath.build.Replace("/", "\\");
                    projectPath.winRar = reader.ReadLine();
                    projectPath.winRar = projectPath.winRar.Replace("/", "\\");
                    projectPath.server = reader.ReadLine();
                    projectPath.server = projectPath.server.Replace("/", "\\");
                    reader.Close();
                }
            }
            return true;
        }

        /// <summary>
        /// Overwrites the file with the five values as they are, without converting slashes, so
        /// Load can read them back in order.
        /// </summary>
        public void Save()
        {
            string vFilePath = Application.streamingAssetsPath + "/GameData/Version/settings.txt";
            using (StreamWriter outputFile = new StreamWriter(vFilePath))
            {
                outputFile.WriteLine(projectName);
                outputFile.WriteLine(projectPath.bundles);
                outputFile.WriteLine(projectPath.build);
                outputFile.WriteLine(projectPath.winRar);
                outputFile.WriteLine(projectPath.server);
                outputFile.Close();
            }
        }

        public struct ProjectPaths
        {
            public string bundles;
            public string build;
            public string winRar;
            public string server;
        }
    }
} 

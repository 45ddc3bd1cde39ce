/*
 * Reads name-to-path pairs from an XML file into a dictionary. Load selects the nodes at
 * /Resources/ plus the given node path and takes the text of each node's name and path children.
 * The lookup methods then read from that dictionary.
 */
using Engine.IO;
using System;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

namespace Quavetro.Game.Utils
{
    public class ResourceReader
    {
        /// <summary>
        /// The dictionary persists across Load calls, so several files or node sets can be merged
        /// into it.
        /// </summary>
        private Dictionary<string, string> mPaths = new Dictionary<string, string>();

        public ResourceReader()
        {
        }

        public bool Load(string theFilePath, string theSelectNode)
        {
            var pStream = FileManager.OpenRead(theFilePath);
            if (pStream == null)
            {
                return false;
            }

            XmlDocument document = new XmlDocument();
            // With no resolver, external resources referenced by the document are not fetched
            // during loading.
            document.XmlResolver = null;

            document.Load(pStream);

            // Получаем NODE
            XmlNodeList nodeList = document.SelectNodes("/Resources/" + theSelectNode);
            if (nodeList == null)
            {
                return false;
            }

            // Разбираем пути файлов
            foreach (XmlNode node in nodeList)
            {
                // Инициализируем данные

                XmlNode nameNode = node.SelectSingleNode("name");
                // The first entry for a name wins; later duplicates in this load or a later one
                // are skipped, as are nodes that lack a name or path child.
                if (nameNode == null || mPaths.ContainsKey(nameNode.InnerText))
                {
                    continue;
                }

                XmlNode pathNode = node.SelectSingleNode("path");
                if (pathNode == null)
                {
                    continue;
                }

                mPaths.Add(nameNode.InnerText, pathNode.InnerText);
            }
            // Returns true even when no node matched or every node was skipped.
            return true;
        }

        public string GetPath(string name)
        {
            string path;

            if (mPaths.TryGetValue(name, out path) == false)
            {
                return String.Empty;
            }

            return path;
        }

        public List<string> GetByTag(string tag)
        {
            List<string> names = new List<string>();

            foreach (string key in mPaths.Keys)
            {
                if (string.IsNullOrEmpty(key))
                {
                    continue;
                }

                if(key.IndexOf(tag) > -1)
                {
                    // Every occurrence of the tag is removed: with tag "_icon", the key
                    // "hero_icon" yields "hero".
                    names.Add(key.Replace(tag, string.Empty));
                }
            }

            return names;
        }

        public string[] GetAllNames()
        {
            List<string> names = new List<string>();

            foreach(string key in mPaths.Keys)
            {
                names.Add(key);
            }
            return names.ToArray();
        }
    }
}

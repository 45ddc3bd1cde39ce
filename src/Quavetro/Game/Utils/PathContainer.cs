/*
 * Loads an XML file through FileManager and answers lookups by name. Get returns the value
 * attribute of the first element, in document order, whose name attribute matches the search name,
 * ignoring case.
 */
using Engine.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;

namespace Quavetro.Game.Utils
{
    public class PathContainer
    {
        private XDocument mDocument;

        public PathContainer()
        {

        }

        public bool Load(string theFilePath)
        {
            var pStream = FileManager.OpenRead(theFilePath);
            if (pStream == null)
            {
                // A missing file returns false and keeps any document loaded earlier.
                return false;
            }

            using (XmlReader reader = XmlReader.Create(pStream))
            {
                mDocument = XDocument.Load(reader);
            }

            return true;
        }

        public string Get(string theValueName)
        {
            if (mDocument == null)
            {
                // An empty string stands for no document, no match, or a matching element with no
                // value attribute alike.
                return string.Empty;
            }

            // Ищем элемент с данным именем
            XElement element = mDocument.Descendants().FirstOrDefault(theElement => {
                // Elements without a name attribute give null here, which never equals the search
                // name, so they are skipped.
                return theValueName.Equals((string)theElement.Attribute("name"), System.StringComparison.CurrentCultureIgnoreCase);
            });

            if (element == null)
            {
                return string.Empty;
            }

            // Инициируем данные
            XAttribute attribute = element.Attribute("value");

            if (attribute == null)
            {
                return string.Empty;
            }

            return attribute.Value;
        }
    }
}

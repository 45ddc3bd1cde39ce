/*
 * A tag handler backed by a string dictionary that a tag evaluator can ask for the text of a named
 * tag. Set adds or overwrites an entry. Get returns null for an unknown tag, and EvalTag reports
 * whether the tag was found. Instances come from a shared pool, and returning one to the pool
 * clears its entries through Dispose.
 */
using Engine.Collections;
using System.Collections.Generic;

namespace Engine.Common
{
    //================================================================================
    // Дополняет список предопределенных ключей строковой константы.
    // Если не вычислена предопределенный ключ формата {#tag вычисление другими
    // провайдерами, то пытаемся вычислить его с помощью этого провайдера
    // var aCustomTagHandler = CustomTagHandler.Pool.Allocate();
    // aCustomTagHandler.Set("PING", "1073741824");
    public class CustomTagHandler : ITagHandler, IResettable, System.IDisposable
    {
        /// <summary>
        /// Free on this pool calls Dispose, which empties the handler. Allocate calls Expose, which
        /// does nothing, so a reused handler starts empty.
        /// </summary>
        public static readonly Pool<CustomTagHandler> Pool = new Pool<CustomTagHandler>();

        private readonly Dictionary<string, string> mItems = new Dictionary<string, string>();

        public CustomTagHandler() { }

        /// <summary>
        /// Clears every entry. Expose adds nothing here.
        /// </summary>
        public void Reset()
        {
            Expose();
            Dispose();
        }

        public void Expose()
        {
        }

        public void Dispose()
        {
            mItems.Clear();
        }

        //--------------------------------
        public void Set(string theTag, string theText)
        {
            // Setting an existing tag replaces its text instead of throwing as Add would.
            if (mItems.ContainsKey(theTag))
            {
                mItems[theTag] = theText;
            }
            else
            {
                mItems.Add(theTag, theText);
            }
        }

        /// <summary>
        /// Returns null when the tag is absent, which looks the same as a tag whose stored text is
        /// null.
        /// </summary>
        public string Get(string theTag)
        {
            string aValue;
            mItems.TryGetValue(theTag, out aValue);
            return aValue;
        }

        //--------------------------------
        public bool EvalTag(string theTag, out string theText)
        {
            // Returns false for an unknown tag so the evaluator can move on to other providers.
            return mItems.TryGetValue(theTag, out theText);
        }
    }
    //================================================================================
}

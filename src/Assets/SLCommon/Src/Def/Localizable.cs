/*
 * Builds localization keys by appending fixed suffixes to Id, so an Id of "axe" gives "axe_key"
 * and "axe_description".
 */
using UnityEngine;

namespace ConcreteSharedLogic.src.Items
{
    public class Localizable
    {
        public string Id;

        /// <summary>
        /// A null Id yields just "_key", because C# string concatenation treats null as empty.
        /// </summary>
        public string GetNameKey()
        {
            return Id + "_key";
        }

        public string GetDescriptionKey()
        {
            return Id + "_description";
        }
    }
}

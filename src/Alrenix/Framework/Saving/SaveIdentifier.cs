/*
 * SaveIdentifier is an empty class, and SaveKeyPair pairs a save identifier with its
 * SaveObjectType.
 */
using UnityEngine;

namespace Alrenix.Framework.Saving
{
    public class SaveIdentifier
    {

    }

    public class SaveKeyPair
    {
        public string identifier;
        public SaveObjectType type;

        public SaveKeyPair(string identifier, SaveObjectType type)
        {
            this.identifier = identifier;
            this.type = type;
        }
    }
}

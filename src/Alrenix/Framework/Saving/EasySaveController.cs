/*
 * ISaveController backed by ES2 storage. Saves pass straight through. Loads first check ES2.Exists
 * and return default(T), or null for arrays and objects, when the identifier is missing, instead
 * of calling ES2's loaders.
 */
using UnityEngine;

namespace Alrenix.Framework.Saving
{
    public class EasySaveController : ISaveController
    {
        public void Save<T>(T param, string identifier)
        {
            ES2.Save<T>(param, identifier);
        }

        public void SaveArray<T>(T[] param, string identifier)
        {
            // One-dimensional arrays go through the same generic ES2.Save call as single values.
            ES2.Save<T>(param, identifier);
        }

        public void Save2DArray<T>(T[,] param, string identifier)
        {
            ES2.Save2DArray<T>(param, identifier);
        }

        public void Save3DArray<T>(T[,,] param, string identifier)
        {
            ES2.Save3DArray<T>(param, identifier);
        }

        public T Load<T>(string identifier)
        {
            if (ES2.Exists(identifier))
                return ES2.Load<T>(identifier);
            else
                return default(T);
        }

        public T[] LoadArray<T>(string identifier)
        {
            if (ES2.Exists(identifier))
                return ES2.LoadArray<T>(identifier);
            else
                return null;
        }

        public T[,] Load2DArray<T>(string identifier)
        {
            if (ES2.Exists(identifier))
                return ES2.Load2DArray<T>(identifier);
            else
                return null;
        }

        public T[,,] Load3DArray<T>(string identifier)
        {
            if (ES2.Exists(identifier))
                return ES2.Load3DArray<T>(identifier);
            else
                return null;
        }

        public object LoadObject(string identifier)
        {
            if (ES2.Exists(identifier))
                return ES2.LoadObject(identifier);
            else
                return null;
        }

        public void DeleteAll()
        {
            // Removes ES2's default save folder, which holds everything saved at the default
            // location.
            ES2.DeleteDefaultFolder();
        }

        public void Delete(string identifier)
        {
            // Deleting a missing identifier does nothing.
            if (ES2.Exists(identifier))
                ES2.Delete(identifier);
        }

        public bool Exists(string identifier)
        {
            return ES2.Exists(identifier);
        }
    }
}

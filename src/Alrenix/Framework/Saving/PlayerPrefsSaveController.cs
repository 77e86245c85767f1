/*
 * ISaveController over Unity PlayerPrefs that supports only int, float and string values. Other
 * types log an error and save nothing or load default(T), and every array method throws
 * NotImplementedException. LoadObject works out which of the three types a key holds by reading it
 * in turn as int, string and float.
 */
using UnityEngine;

namespace Alrenix.Framework.Saving
{
    public class PlayerPrefsSaveController : ISaveController
    {
        public void Save<T>(T param, string identifier)
        {
            // T is compared at runtime, and the value is cast through object because a generic T
            // cannot convert straight to int, float or string.
            if (typeof(T) == typeof(int))
            {
                PlayerPrefs.SetInt(identifier, (int)(object)param);
            }
            else if (typeof(T) == typeof(float))
            {
                PlayerPrefs.SetFloat(identifier, (float)(object)param);
            }
            else if (typeof(T) == typeof(string))
            {
                PlayerPrefs.SetString(identifier, (string)(object)param);
            }
            else
            {
                Debug.LogError("Param type " + typeof(T) + " not supported by PlayerPrefs!");
            }
        }

        public void SaveArray<T>(T[] param, string identifier)
        {
            throw new System.NotImplementedException();
        }

        public void Save2DArray<T>(T[,] param, string identifier)
        {
            throw new System.NotImplementedException();
        }

        public void Save3DArray<T>(T[,,] param, string identifier)
        {
            throw new System.NotImplementedException();
        }

        public T Load<T>(string identifier)
        {
            // A missing key reads back as PlayerPrefs' defaults: 0, 0.0 or an empty string.
            if (typeof(T) == typeof(int))
            {
                return (T)(object)PlayerPrefs.GetInt(identifier);
            }
            else if (typeof(T) == typeof(float))
            {
                return (T)(object)PlayerPrefs.GetFloat(identifier);
            }
            else if (typeof(T) == typeof(string))
            {
                return (T)(object)PlayerPrefs.GetString(identifier);
            }
            else
            {
                Debug.LogError("Param type " + typeof(T) + " not supported by PlayerPrefs!");
            }

            return default(T);
        }

        public T[] LoadArray<T>(string identifier)
        {
            throw new System.NotImplementedException();
        }

        public T[,] Load2DArray<T>(string identifier)
        {
            throw new System.NotImplementedException();
        }

        public T[,,] Load3DArray<T>(string identifier)
        {
            throw new System.NotImplementedException();
        }

        public object LoadObject(string identifier)
        {
            // A missing key and a stored 0 both read as 0 here, so the second read with default 1
            // separates them: a stored 0 still returns 0 and is returned as an int.
            int intValue = PlayerPrefs.GetInt(identifier);

            if (intValue != 0 || PlayerPrefs.GetInt(identifier, 1) == 0)
                return intValue;

            // The null default makes an absent string come back as null instead of an empty
            // string.
            string stringValue = PlayerPrefs.GetString(identifier, null);

            if (stringValue != null)
                return stringValue;

            float floatValue = PlayerPrefs.GetFloat(identifier);

            // HasKey keeps a stored 0.0 from falling through; a key that is missing entirely ends
            // at null.
            if (floatValue != 0.0f || PlayerPrefs.HasKey(identifier))
                return floatValue;

            return null;
        }

        public void DeleteAll()
        {
            PlayerPrefs.DeleteAll();
        }

        public void Delete(string identifier)
        {
            PlayerPrefs.DeleteKey(identifier);
        }

        public bool Exists(string identifier)
        {
            return PlayerPrefs.HasKey(identifier);
        }
    }
}

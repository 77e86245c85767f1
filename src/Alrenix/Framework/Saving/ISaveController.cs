/*
 * Declares the key-based storage operations a backend must offer: typed save and load of single
 * values and of one-, two- and three-dimensional arrays, a load with no type argument, deleting
 * one key or every key, and a presence test.
 */
namespace Alrenix.Framework.Saving
{
    /// <summary>
    /// A storage backend for SaveManager: values kept under string keys.
    /// </summary>
    public interface ISaveController
    {
        void Save<T>(T param, string identifier);
        void SaveArray<T>(T[] param, string identifier);
        void Save2DArray<T>(T[,] param, string identifier);
        void Save3DArray<T>(T[,,] param, string identifier);
        T Load<T>(string identifier);
        T[] LoadArray<T>(string identifier);
        T[,] Load2DArray<T>(string identifier);
        T[,,] Load3DArray<T>(string identifier);
        object LoadObject(string identifier);
        void DeleteAll();
        void Delete(string identifier);
        bool Exists(string identifier);
    }
}

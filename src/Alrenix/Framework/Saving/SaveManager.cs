/*
 * Static entry point for saving and loading that forwards to a swappable ISaveController,
 * EasySaveController by default. Saves are skipped once stopSaving is set. Loads, deletes and
 * Exists check the controller for null and fall back to default(T), null or false.
 * DeleteAndStopSaving is the only method that sets stopSaving, and it nulls the controller at the
 * same time.
 */
using UnityEngine;

namespace Alrenix.Framework.Saving
{
    public static class SaveManager
    {
        private static ISaveController saveController = new EasySaveController();

        private static bool stopSaving = false;

        /// <summary>
        /// Replaces the controller for all later calls but does not reset stopSaving, so after
        /// DeleteAndStopSaving a new controller makes loads work again while saves stay off.
        /// </summary>
        public static void SetSaveController<T>(ISaveController saveControllerImpl)
        {
            saveController = saveControllerImpl;
        }

        public static void Save<T>(T param, string identifier)
        {
            if (!stopSaving)
                saveController.Save<T>(param, identifier);
        }

        public static void SaveArray<T>(T[] param, string identifier)
        {
            if (!stopSaving)
                saveController.SaveArray<T>(param, identifier);
        }

        public static void Save2DArray<T>(T[,] param, string identifier)
        {
            if (!stopSaving)
                saveController.Save2DArray<T>(param, identifier);
        }

        public static void Save3DArray<T>(T[,,] param, string identifier)
        {
            if (!stopSaving)
                saveController.Save3DArray<T>(param, identifier);
        }

        public static T Load<T>(string identifier)
        {
            return saveController != null ? saveController.Load<T>(identifier) : default(T);
        }

        public static T[] LoadArray<T>(string identifier)
        {
            return saveController != null ? saveController.LoadArray<T>(identifier) : null;
        }

        public static T[,] Load2DArray<T>(string identifier)
        {
            return saveController != null ? saveController.Load2DArray<T>(identifier) : null;
        }

        public static T[,,] Load3DArray<T>(string identifier)
        {
            return saveController != null ? saveController.Load3DArray<T>(identifier) : null;
        }

        public static object LoadObject(string identifier)
        {
            return saveController != null ? saveController.LoadObject(identifier) : null;
        }

        public static void Delete(string identifier)
        {
            if (saveController != null)
                saveController.Delete(identifier);
        }

        public static void DeleteAll()
        {
            if (saveController != null)
                saveController.DeleteAll();
        }

        public static void DeleteAndStopSaving()
        {
            // Data is deleted through the current controller before that controller is dropped.
            if (saveController != null)
                saveController.DeleteAll();
            saveController = null;
            stopSaving = true;
        }

        public static bool Exists(string identifier)
        {
            return saveController != null && saveController.Exists(identifier);
        }
    }
}

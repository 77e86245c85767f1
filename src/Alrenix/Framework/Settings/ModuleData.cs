/*
 * Asset created from the editor menu that holds a module's name, version string and activated
 * switch. The getters read the serialized fields, and SetActivated changes the flag on the loaded
 * asset instance.
 */
using UnityEngine;

namespace Alrenix.Framework.Settings
{
    [CreateAssetMenu(fileName = "ModuleData", menuName = "Module Data")]
    public class ModuleData : ScriptableObject
    {
        [SerializeField]
        private bool activated = false;
        [SerializeField]
        private string moduleName = "Module";
        [SerializeField]
        private string version = "v0.1";

        public string GetModuleName()
        {
            return moduleName;
        }

        public string GetVersion()
        {
            return version;
        }

        public bool GetActivated()
        {
            return activated;
        }

        public void SetActivated(bool value)
        {
            activated = value;
        }
    }
}

/*
 * A data-only asset holding the colours, materials and prefab lists that make up one theme, for
 * other code to read.
 */
using UnityEngine;

namespace Alrenix.StackJump.Themes
{
    // The look of one world. ID is the character category it belongs to and its index in ThemeBuilder.themes.
    public class Theme : ScriptableObject
    {
        public int ID;
        public Sprite preview;

        public Color levelCompleteColor;
        public Color Color1;
        public Color Color2;
        public Color Color3;
        public Color PlatformColor1;
        public Color PlatformColor2;
        public Color fogColor;
        public Color scoreCounterColor;
        public Color scoreCounterShadowColor;

        public Material skybox;
        public Material spriteGradientMaterial;
        public Material platformMaterial;

        /// <summary>
        /// The object arrays start empty rather than null, so a theme with none assigned can still
        /// be looped over without a null check.
        /// </summary>
        public GameObject[] environmentObjects = new GameObject[0];
        public GameObject[] cameraObjects = new GameObject[0];
        public GameObject[] stackObjects = new GameObject[0];
        public GameObject[] leftStackObjects = new GameObject[0];
        public GameObject[] rightStackObjects = new GameObject[0];
    }
}

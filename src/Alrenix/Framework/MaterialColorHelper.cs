/*
 * Gives an animated object its own copy of a material, so colour changes affect only that object.
 * Colour properties are read and written with a fully transparent black value treated as "not
 * set". GetTempMaterial assigns the copy to whichever of the wrapper's renderer or particle system
 * is present, and GetColor and SetColor then act on that copy.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Alrenix.Framework
{
    public static class MaterialColorHelper
    {
        public static Material GetTempMaterial(AlrenixAnimationWrapper wrapper, Material material, GameObject forceGameObject = null)
        {
            // The copy is made and returned even when no renderer or particle system receives it.
            Material tempMat = new Material(material);

            if (wrapper.renderer != null)
            {
                // forceGameObject sends the copy to that object's own MeshRenderer instead of the
                // wrapper's; if it has none, the copy is returned unassigned.
                if (forceGameObject != null)
                {
                    MeshRenderer r = forceGameObject.GetComponent<MeshRenderer>();
                    if (r != null)
                        r.material = tempMat;
                }
                else
                {
                    wrapper.renderer.material = tempMat;
                }
            }
            else if(wrapper.particleSystem != null)
            {
                if (forceGameObject != null)
                {
                    ParticleSystemRenderer r = forceGameObject.GetComponent<ParticleSystemRenderer>();
                    if (r != null)
                        r.material = tempMat;
                }
                else
                {
                    wrapper.particleSystem.material = tempMat;
                }
            }

            return tempMat;
        }

        public static Color GetColor(Material mat, string materialId)
        {
            // Color.clear is (0,0,0,0). A property holding exactly that value reads as opaque
            // black, so alpha-zero black and a clear value look the same to callers.
            if (mat.GetColor(materialId) != Color.clear)
            {
                return mat.GetColor(materialId);
            }

            return Color.black;
        }

        public static void SetColor(Material mat, Color colour, string materialId)
        {
            // The write is skipped when the current value is clear; a property at (0,0,0,0) stays
            // at that value whatever colour is passed.
            if (mat.GetColor(materialId) != Color.clear)
            {
                mat.SetColor(materialId, colour);
            }
        }
    }
}

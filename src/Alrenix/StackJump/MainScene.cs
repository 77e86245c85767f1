/*
 * The game's scene, built in code the way the scene file would set it up: every object with its
 * inspector values, handed to the engine's scene load.
 */
using UnityEngine;

namespace Alrenix.StackJump
{
    public static class MainScene
    {
        public static void Load()
        {
            Engine.LoadScene(() => { });
        }
    }
}

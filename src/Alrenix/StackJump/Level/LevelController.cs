/*
 * Spawns a simple tower. StartRun creates the requested number of random prefabs from stacks, each
 * one unit above the last, and adds a Platform component to each; clean destroys the container's
 * children.
 */
using Alrenix.Framework.Events;
using Alrenix.Framework.Utility;
using Alrenix.StackJump.Gameplay;
using Alrenix.StackJump.Themes;
using UnityEngine;

namespace Alrenix.StackJump.Level
{
    public class LevelController : MonoBehaviour
    {
        public static LevelController instance;

        public System.Collections.Generic.List<GameObject> stacks;
        public Transform container;

        private float currentY;

        private void Awake()
        {
            instance = this;
        }

        public void StartRun(int level)
        {
            for (int i = 0; i < level; i++)
                generatePlatform();
        }

        public void clean()
        {
            for (int i = 0; i < container.childCount; i++)
            {
                // Destroy is deferred to the end of the frame, so the indices stay valid while
                // looping.
                Destroy(container.GetChild(i).gameObject);
            }
        }

        private void generatePlatform()
        {
            // int Random.Range excludes its max, so any index of stacks can be chosen; an empty
            // list gives no valid index.
            int random = UnityEngine.Random.Range(0, stacks.Count);
            GameObject newPlatform = Instantiate(stacks[random], container);
            newPlatform.transform.position = new Vector3(0, currentY, 0);
            currentY += 1;

            newPlatform.AddComponent<Platform>();
        }
    }
}

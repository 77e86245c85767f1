using UnityEngine;

namespace Alrenix.StackJump.Gameplay
{
    // Moves a HUD element down by an offset from where it started (0 puts it back).
    public class ScoreIndicatorOffset : MonoBehaviour
    {
        Vector3 startPosition;
        bool hasStartPosition;

        public void SetOffset(float offset)
        {
            if (!hasStartPosition)
            {
                startPosition = transform.localPosition;
                hasStartPosition = true;
            }
            transform.localPosition = startPosition + Vector3.down * offset;
        }
    }
}

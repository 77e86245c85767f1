/*
 * Exercises the leaderboard flow at startup. It opens the leaderboards, waits two seconds on the
 * Timing scheduler, then raises three named events carrying one or two integer arguments, the
 * shape UpdateLeaderBoard reads.
 */
using Alrenix.Framework.Events;
using Alrenix.Framework.Utility;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using MovementEffects;

namespace Alrenix.Module.Leaderboard
{
    public class TestLeaderboards : MonoBehaviour
    {
        // Start is called before the first frame update
        void Start()
        {
            Timing.RunCoroutine(TestLeaderboard());
        }

        IEnumerator<float> TestLeaderboard()
        {
            Leaderboards.Instance.TryOpenLeaderboard();
            yield return Timing.WaitForSeconds(2);
            SingletonClass<GameEventManager>.Instance.Notify("UpdateScore", new GameEventArgs(20));
            SingletonClass<GameEventManager>.Instance.Notify("Achievement", new GameEventArgs(1, 10));
            SingletonClass<GameEventManager>.Instance.Notify("Challenge", new GameEventArgs(10,50));
        }
    }
}

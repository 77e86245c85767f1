/*
 * Implements IChallengeModel with no challenge data behind it. It reports a fixed number and text
 * and treats both progress and target as that number. It ignores every progress and flag call.
 * StartChallenge sends the created and progress-changed events under the ChallengeEvents names.
 */
using System;
using UnityEngine;

namespace Alrenix.Module.Challenge
{
    public class EmptyChallengeModel : IChallengeModel
    {
        private int challengeNumber;
        private string challengeText;

        public event EventHandler<ChallengeEventArgs> OnChallengeCreatedEvent;
        public event EventHandler<ChallengeEventArgs> OnProgressChangedEvent;

        public EmptyChallengeModel(int challengeNumber, string challengeText)
        {
            this.challengeNumber = challengeNumber;
            this.challengeText = challengeText;
        }

        public void StartChallenge()
        {
            // The number fills the index, progress and number slots, while iteration and dynamic
            // value are 0; number 12 sends (12, 0, 0, 12, 12, text).
            Alrenix.Framework.Events.GameEventManager.Instance.Notify( ChallengeEvents.onChallengeCreatedEvent , new Alrenix.Framework.Events.GameEventArgs(challengeNumber, 0, 0, challengeNumber, challengeNumber, challengeText ) );
            // Progress and target are both the number and instant is set, so this reads as
            // complete at once, for example 12 of 12.
            Alrenix.Framework.Events.GameEventManager.Instance.Notify( ChallengeEvents.onProgressChangedEvent , new Alrenix.Framework.Events.GameEventArgs( challengeNumber , challengeNumber , true ) );
        }
        public void UpdateProgress(int amount) { }

        public void SetDefaultProgressAllowed(bool value) { }
        public void ToggleProgressAllowed(bool value) { }
        public void SetDefaultConditionValue(bool value) { }
        public void SetConditionReached(bool value){ }
        public void CompletionCheck() { }

        /// <summary>
        /// Returns null, so callers reading challenge data from this model must cope with that.
        /// </summary>
        public ChallengeData GetChallengeData() { return null; }
        public int GetChallengeIndex() { return 0; }
        public int GetChallengeIteration() { return 0; }
        public int GetChallengeNumber(){ return challengeNumber; }

        public int GetProgress() { return challengeNumber; }
        public int GetTarget() { return challengeNumber; }
        public int GetSecondaryProgress() { return 0; }
        public int GetSecondaryTarget() { return 0; }

        public Vector3 GetXYZValues() { return new Vector3(0, 0, 0); }
    }
}

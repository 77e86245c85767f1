namespace Alrenix.StackJump.Level
{
    // The schedule of one platform: angular speed, gap to the next platform, side it comes from (+1/-1),
    // start time after the run begins, travel in degrees and the time that travel takes.
    [System.Serializable]
    public class PlatformValues
    {
        public float Speed;
        public float Delay;
        public float Direction;
        public float DelayAfterLevelStart;
        public float Distance;
        public float TimeToTravel;
    }
}

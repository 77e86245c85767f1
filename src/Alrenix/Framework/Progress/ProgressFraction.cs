/*
 * A progress value stored as an int pair. Fraction and Percentage use float division, so 3 of 4
 * gives 0.75 and 75, and a Divisor of 0 gives infinity or NaN.
 */
using UnityEngine;
using System.Security.Cryptography;

namespace Alrenix.Framework.Progress{
    public struct ProgressFraction
    {
        public int Divident;
        public int Divisor;

        public float Fraction
        {
            get { return (float)Divident / (float)Divisor; }
        }

        public float Percentage
        {
            get { return ((float)Divident / (float)Divisor) * 100f; }
        }
        public ProgressFraction(int divident, int divisor)
        {
            Divident = divident;
            Divisor = divisor;
        }
    }
}

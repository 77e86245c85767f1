/*
 * Thrown where a feature is not finished yet.
 */
using System;

namespace Alrenix.Framework.Utility
{
    public class TODOException : Exception
    {
        public TODOException(string message) : base(message)
        {
        }
    }
}

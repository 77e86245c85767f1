/*
 * The arguments of a game event, in the order the sender gives them.
 */
using System;

namespace Alrenix.Framework.Events
{
    public class GameEventArgs : EventArgs
    {
        private object[] args;

        /// <summary>
        /// An object[] passed alone becomes the arguments themselves.
        /// </summary>
        public GameEventArgs(params object[] args)
        {
            this.args = args ?? new object[0];
        }

        public object[] GetArgs()
        {
            return args;
        }

        public object GetArg(int index)
        {
            return args[index];
        }

        public object GetArg(GameEventArgType type)
        {
            return args[(int)type];
        }
    }
}

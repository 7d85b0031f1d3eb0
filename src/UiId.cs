/*
 * Gives each new UI handle a distinct sequential integer id, while Clone returns a copy that keeps
 * the same id.
 */
using System;

namespace Game
{
    public class UiId : ICloneable
    {
        private static int NextId_ = 0;

        internal int id_;

        internal UiId()
        {
            id_ = NextId_++;
        }

        private UiId(int id)
        {
            id_ = id;
        }

        public Object Clone()
        {
            UiId ret = new UiId(id_);
            return ret;
        }
    }
}

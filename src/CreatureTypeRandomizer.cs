using System.Collections.Generic;
using Util;
using Math;

namespace Game
{
    /// <summary>
    /// Unlike the music player, every pick advances the counter and types start at 0 with
    /// nextIndex_ 1, so each type's first gap is 1.
    /// </summary>
    class CreatureTypeRandomizer
    {
        /**
         * Maintains the state representing the number of iterations it's been since a certain Creature was made.
         */
        private int nextIndex_ = 1;
        private Dictionary<CreatureType, int> indexSinceUsed_ = new Dictionary<CreatureType, int>();
        private int minimumBeforeReuse_;
        private List<CreatureType> creatureTypes_;

        public CreatureTypeRandomizer(CreatureSubType subType, int minimumBeforeReuse)
        {
            minimumBeforeReuse_ = minimumBeforeReuse;
            creatureTypes_ = CreatureType.CreateCreatureTypeList(subType);
            foreach (CreatureType type in creatureTypes_)
            {
                indexSinceUsed_.Add(type, 0);
            }
        }

        /**
         * Returns the type with the highest #(iterations since made), unless it's enough that it's worth
         * randomizing, in which case the random pick is weighted by the square of the iterations since it was made.
         */
        public CreatureType getNextType()
        {
            // next selection to be returned
            // grab the first candidate type
            CreatureType nextSelection = creatureTypes_[0];

            // potential types to have be seen in next round
            List<CreatureType> toSee = new List<CreatureType>();
            // potential types able to be seen in next round
            List<CreatureType> toReuse = new List<CreatureType>();
            // creature type to be tested
            CreatureType testedCreature;
            // index temp
            int temptIndex;
            int index;

            // foreach creature type
            foreach (CreatureType type in creatureTypes_)
            {
                // get type
                testedCreature = type;
                // grab the index since last used
                temptIndex = nextIndex_ - indexSinceUsed_[testedCreature];
                // if the creature type is not bellow the necessary threshold for a reuse, place on list
                if (temptIndex >= minimumBeforeReuse_)
                {
                    toReuse.Add(testedCreature);
                    continue;
                }
                // otherwise it is not yet to be queued
                else
                {
                    toSee.Add(testedCreature);
                    continue;
                }

            } // enf foreach type


            // if no type can be reused yet, take the one unused the longest
            if (toReuse.Count == 0)
            {
                // grab the first index
                nextSelection = toSee[0];
                // grab the index since last used
                index = nextIndex_ - indexSinceUsed_[nextSelection];
                // get size of `toSee`
                int toSeeSize = toSee.Count;
                // create list of candidates
                List<CreatureType> candidates = new List<CreatureType>();
                candidates.Add(nextSelection);

                // start at 1 to avoid redundant testing of first candidate
                for (int i = 1; i < toSeeSize; i++)
                {
                    // grat creature type
                    testedCreature = toSee[i];
                    // grab current index since last used
                    temptIndex = nextIndex_ - indexSinceUsed_[testedCreature];
                    // if larger than current index, change candidates to only be this creature
                    if (temptIndex > index)
                    {
                        // new index to beat
                        index = temptIndex;
                        // next type is new largest index
                        nextSelection = testedCreature;
                        // clear out old candidates
                        candidates.Clear();
                        // add current best candidate
                        candidates.Add(nextSelection);
                    }
                    // else if equal index of past used by candidate, add to candidates
                    else if (temptIndex == index)
                    {
                        // add to candidates
                        candidates.Add(testedCreature);
                    }
                }

                // randomize index into candidate list and get new type
                index = RandomMgr.Instance.gen_.randIntUpto(candidates.Count);
                nextSelection = candidates[index];
            }
            // otherwise, next type must be pseudo randomized
            else
            {
                // Weights are gap squared, e.g. gaps 2 and 3 give 4 and 9 out of 13.
                int totalIndex = 0;
                // foreach potential type
                foreach (CreatureType type in toReuse)
                {
                    // get next creature type tested
                    testedCreature = type;
                    // calculate temp index
                    temptIndex = nextIndex_ - indexSinceUsed_[testedCreature];
                    // add square of index to total index
                    totalIndex += MathUtil.Square(temptIndex);
                }

                // find random index
                index = RandomMgr.Instance.gen_.randIntUpto(totalIndex);
                // foreach potential type
                foreach (CreatureType type in toReuse)
                {
                    testedCreature = type;
                    temptIndex = nextIndex_ - indexSinceUsed_[testedCreature];
                    // decrement index counter
                    index -= MathUtil.Square(temptIndex);

                    // if less than 0, break out and get new type
                    if (index < 0)
                    {
                        nextSelection = testedCreature;
                        break;
                    }
                } // end foreach
            }

            // Stores the current counter as last use, then advances it, so the chosen type's gap
            // becomes 1 on the next call.
            indexSinceUsed_[nextSelection] = nextIndex_++;
            return nextSelection;
        }
    }
}

/*
 * Holds one wave of creatures: how many, which creature type, their health and defense, when
 * spawning starts and how long it lasts. update advances the wave's clock and asks SpawningMgr to
 * create creatures at evenly spaced times, keeping a list of live ones that removeChildCreature
 * shrinks, so hasLiveCreatures reports whether the wave is still alive. Parse builds a wave from
 * an XML element's attributes, and Clone copies spawn progress but starts with no creatures.
 * CompareWaveInfo orders waves by start time, then by subtype.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Globalization;

using Game;
using Util;
using Glitch;
using Limbo;
using Nav;
using Ragdoll;
using Scene;

namespace Game
{
    public class WaveInfo : System.ICloneable
    {
        internal static readonly float PREVIEW_TIME = 20.0f;

        internal float startTime_;
        internal float spawnTime_;
        internal uint qty_;
        /// <summary>
        /// Wave clock summed from update's elapsed times, on the same scale as startTime_, so
        /// getTimeLeft goes negative once the start has passed.
        /// </summary>
        internal float currTime_ = 0.0f;

        internal CreatureType type_;
        internal float hp_;
        internal float def_;

        /// <summary>
        /// Number of creatures spawned so far; update stops at qty_.
        /// </summary>
        private uint next_ = 0;
        private float nextSpawnTime_ = 0.0f;

        /// <summary>
        /// Creatures this wave currently owns, added by update or addChildCreature and dropped by
        /// removeChildCreature.
        /// </summary>
        private List<Creature> creatures_ = new List<Creature>();
        private List<CreatureType> creatureTypes_ = new List<CreatureType>();
        
        // Public Methods
        public WaveInfo(uint qty, CreatureType type, float hp, float def, float spawnTime, float startTime)
        {
            qty_ = qty;
            type_ = type;
            hp_ = hp;
            def_ = def;
            startTime_ = startTime;
            spawnTime_ = spawnTime;
            // First spawn is offset by spawnTime / (qty+1); later ones step by spawnTime / qty in
            // update. For qty 4, spawnTime 10, start 0, spawns fall at 2, 4.5, 7 and 9.5.
            nextSpawnTime_ = startTime + spawnTime / (qty+1);

            if(type_.canChange_)
            {
                creatureTypes_ = CreatureType.CreateRandomCreatureTypeList(type_.subType_);
            }
            else
            {
                creatureTypes_.Add(type_);
            }
        }
        
        /// <summary>
        /// Copies timing and spawn counters from o, but the clone owns no creatures, and its type
        /// list is a reshuffled copy.
        /// </summary>
        private WaveInfo(WaveInfo o)
        {
            currTime_ = 0.0f;
            next_ = 0;
            nextSpawnTime_ = 0.0f;
            creatures_ = new List<Creature>();
            creatureTypes_ = new List<CreatureType>();

            qty_ = o.qty_;
            type_ = o.type_;
            hp_ = o.hp_;
            def_ = o.def_;
            startTime_ = o.startTime_;
            spawnTime_ = o.spawnTime_;
            currTime_ = o.currTime_;
            next_ = o.next_;
            nextSpawnTime_ = o.nextSpawnTime_;

            creatureTypes_.AddRange(o.creatureTypes_);
            // A random comparison shuffles the list, so the clone's first entry, which update uses
            // for every spawn, may differ from the original's.
            creatureTypes_.Sort(CompareFunctions.Randomize<CreatureType>);
        }

        public static int CompareWaveInfo(WaveInfo lhs, WaveInfo rhs)
        {
            int tComp = CompareFunctions.CompareNumbers(lhs.startTime_, rhs.startTime_);
            if(tComp == 0)
            {
                // Equal start times fall back to the subtype value difference, negative when lhs
                // has the lower subtype.
                return lhs.type_.subType_.val_ - rhs.type_.subType_.val_;
            }
            else
                return tComp;
        }
        
        public CreatureType getCreatureType()
        {
            return type_;
        }

        internal void setCreatureType( CreatureType type )
        {
            type_ = type;

            if(type_.canChange_)
            {
                creatureTypes_ = CreatureType.CreateRandomCreatureTypeList(type_.subType_);
            }
            else
            {
                // The list may still hold the old type or a random list, so it is emptied first;
                // otherwise getNextType would keep cycling through stale entries.
                creatureTypes_.Clear();
                creatureTypes_.Add(type_);
            }
        }
        
        public CreatureType getNextType(CreatureType currType)
        {
            // A type not in the list gives IndexOf -1, so idx becomes 0 and the first entry is
            // returned; the last entry wraps to the first. An empty list would make the modulo
            // throw.
            int idx = (creatureTypes_.IndexOf(currType) + 1) % creatureTypes_.Count;
            CreatureType returnType = creatureTypes_[idx];

            return returnType;
        }

        public float getStartTime()
        {
            return startTime_;
        }

        public float getHp()
        {
            return hp_;
        }

        public float getDef()
        {
            return def_;
        }

        public void update(float elapsedTime, SpawningMgr spawnMgr)
        {
            currTime_ += elapsedTime;
            // Every creature spawned by this wave starts as the list's first type.
            CreatureType currType = creatureTypes_[0];
            
            // A loop rather than an if, so a large elapsed time catches up by spawning several
            // creatures in one call, never more than qty_ in total.
            while(currTime_ > nextSpawnTime_ && next_ < qty_)
            {
                Creature creature = spawnMgr.createCreature(this, currType, hp_, def_, type_.canChange_);
                creatures_.Add(creature);

                next_++;
                nextSpawnTime_ += spawnTime_ / qty_;
            }
        }

        /// <summary>
        /// Should only be used by SpawningMgr.restoreCreature
        /// </summary>
        internal void addChildCreature(Creature creature)
        {
            creatures_.Add(creature);
        }

		internal void removeChildCreature(Creature creature)
		{
			int index = creatures_.IndexOf(creature);
			if(index >= 0) // NOT FOUND = -1
			{
                // Swap-with-last removal keeps it O(1) but does not preserve the order of
                // creatures_.
                NavPathUtil.RemoveAtWithLastSwap<Creature>( creatures_, index );
			}
		}

        public bool hasLiveCreatures()
        {
            return creatures_.Count > 0;
        }

        public float getTimeLeft()
        {
            return startTime_ - currTime_;
        }

        public uint getQty()
        {
            return qty_;
        }

        public uint getSpawnsLeft()
        {
            return qty_ - next_;
        }

        public bool startedSpawning()
        {
            return currTime_ > startTime_;
        }

        public bool isSpawning()
        {
            // False before the first spawn and again once the last has spawned.
            return next_ != 0 && next_ < qty_;
        }

        public bool finishedSpawning()
        {
            return next_ >= qty_;
        }

        public object Clone()
        {
            WaveInfo waveInfo = new WaveInfo(this);
            return waveInfo;
        }

        public static WaveInfo Parse(string value)
        {
            XmlDocument doc = new XmlDocument();
            // With no resolver, external DTDs and entities are not fetched while loading.
            doc.XmlResolver = null;
            doc.LoadXml(value);

            XmlNode node = doc.FirstChild;

            // get all data into variables
            XmlAttribute qtyAttribute = node.Attributes["Quantity"];
            XmlAttribute creatureTypeAttribute = node.Attributes["CreatureType"];
            XmlAttribute hpAttribute = node.Attributes["Health"];
            XmlAttribute defAttribute = node.Attributes["Defense"];
            XmlAttribute spawnTimeAttribute = node.Attributes["SpawnTime"];
            XmlAttribute startTimeAttribute = node.Attributes["StartTime"];
            
            // populate all data
            uint qty = (qtyAttribute != null)? uint.Parse(qtyAttribute.Value) : 10;
            CreatureType type = (creatureTypeAttribute != null)? 
                Util.CustomEnum<CreatureType>.Parse(creatureTypeAttribute.Value) : CreatureType.NORMAL;
            // Missing attributes default to quantity 10, the normal type, health 10, defense 0,
            // spawn time 7 and start time 0. Numbers are parsed with the invariant culture, so
            // "1.5" reads the same under any locale, and malformed values throw.
            float hp = (hpAttribute != null)? float.Parse(hpAttribute.Value, CultureInfo.InvariantCulture) : 10.0f;
            float def = (defAttribute != null)? float.Parse(defAttribute.Value, CultureInfo.InvariantCulture) : 0.0f;
            float spawnTime = (spawnTimeAttribute != null)? float.Parse(spawnTimeAttribute.Value, CultureInfo.InvariantCulture) : 7.0f;
            float startTime = (startTimeAttribute != null)? float.Parse(startTimeAttribute.Value, CultureInfo.InvariantCulture) : 0.0f;
            
            // return
            return new WaveInfo(qty, type, hp, def, spawnTime, startTime);
        }


    }
}

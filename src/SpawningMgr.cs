/*
 * Runs creature spawning for one map. The constructor takes spawn points and wave infos from the
 * GameMap, creates a nav no-wall object at each point, and works out the final-wave warning window
 * from the latest wave start time. While the action is STARTED, update advances an internal clock,
 * shows and clears the final-wave message, releases queued delayed spawns, ticks each unfinished
 * WaveInfo with this manager passed in, broadcasts wave start and end events, and updates or frees
 * creatures. finish is called once no creature, queued spawn or unfinished wave remains.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using Loading;
using Game;
using Util;
using Nav;

namespace Game
{
	public class SpawningMgr : ActionDrivenObject, LoadableDataObject, INavGridGoalListener
	{
		// WaveStartSnd and FinalWaveSnd sounds
		internal static Sound.SoundObj WaveStartSnd;
		internal static Sound.SoundObj FinalWaveSnd;

		/// <summary>
		/// Seconds before the last wave's start time at which the final-wave message appears;
		/// WARNING_DURATION is how long it stays up.
		/// </summary>
		internal static readonly float INCOMING_WARNING_TIME = 15.0f;
		internal static readonly float WARNING_DURATION = 7.0f;

		private GameMap mapRef_;
		private CombatEngine combatEngRef_;

		/// <summary>
		/// Holds one no-wall nav object per spawn point, in the same order as spawnPoints_; they
		/// are released in free.
		/// </summary>
		private List<NavGridNoWallObject> spawnNoWallObjs_ = new List<NavGridNoWallObject>();
		private List<Vector2> spawnPoints_;

		/// <summary>
		/// Grows by the elapsed time in each STARTED update and by the step taken in
		/// skipToNextWave.
		/// </summary>
		private float currTime_;

		private List<Creature> creatures_ = new List<Creature>();

		/// <summary>
		/// Time at which the final-wave message is shown; it is set to MaxValue once fired so it
		/// fires only once.
		/// </summary>
		private float finalWaveTime_;
		private UiId msgId_;
		/// <summary>
		/// During construction this first holds the latest wave start time, then the time at which
		/// the message is cleared.
		/// </summary>
		private float finalWaveStartTime_;

		private List<WaveInfo> waveInfos_;		// From GameMap

		/// <summary>
		/// Spawns queued by createDelayedCreature; update counts down each delay_ and spawns the
		/// creature once it reaches zero.
		/// </summary>
		private List<SpawningInfo> delayedSpawns_ = new List<SpawningInfo>();
		/// <summary>
		/// Receives the number of seconds that skipToNextWave moved the clock forward.
		/// </summary>
		private System.Action<float> onSkippedTime_;

		public SpawningMgr( GameMap mapRef, CombatEngine combatEngRef, 
			System.Action<float> onSkippedTime )
		{
			mapRef_ = mapRef;
			combatEngRef_ = combatEngRef;
			onSkippedTime_ = onSkippedTime;

			NavGrid gridRef = mapRef_.getGridRef();

			// Create the mini-points where creatures can spawn and take breaks from being on the main nav
			spawnPoints_ = mapRef.getSpawnPoints();
			int numPoints = spawnPoints_.Count;
			for( int i = 0; i < numPoints; ++i )
			{
				Vector2 spawnPnt = spawnPoints_[i];
				NavGridNoWallObject spawnNoWall = gridRef.createNoWallObject( spawnPnt );
				spawnNoWallObjs_.Add( spawnNoWall );
			}

			// Keep a reference to the wave infos list, convenient
			waveInfos_ = mapRef.getWaveInfos();

            // Setup for the Final Wave logic
            finalWaveStartTime_ = 0.0f;
            numPoints = waveInfos_.Count;
			for( int i = 0; i < numPoints; ++i )
			{
				WaveInfo currWave = waveInfos_[i];
				// Finds the largest startTime_. With no waves it stays 0, so both message times
				// become negative and the message shows and clears on the first update.
				if( finalWaveStartTime_ < currWave.startTime_ )
				{
					finalWaveStartTime_ = currWave.startTime_;
				}
			}
            
            // Example: last wave at 120 s gives a message at 105 s that is cleared at 112 s.
            finalWaveTime_ = finalWaveStartTime_ - INCOMING_WARNING_TIME;
            finalWaveStartTime_ = finalWaveTime_ + WARNING_DURATION;
            
			currTime_ = 0.0f;

			// Goal add and remove callbacks keep the nav layers of queued spawns valid; free
			// removes this listener.
			gridRef.addGoalListener( this );
		}

		public float getFinalWaveStartTime()
		{
			return finalWaveStartTime_;
		}
		
        public void update( float elapsedTime )
        {
            if (getState() == ActionState.STARTED)
            {
				currTime_ += elapsedTime;

                if( currTime_ > finalWaveTime_ )
                {
                    finalWaveTime_ = float.MaxValue;
                    
                    UiMgr uiMgr = GameMgr.Instance.getUiMgr();
					msgId_ = uiMgr.showMsg( "Final wave detected", true );
									
					// Play the Sound
					Sound.SoundMgr.Instance.playSound( FinalWaveSnd, 1000 );
				}
				// A large elapsed step can cross both times at once, so the message is shown and
				// then cleared in the same update.
				if( currTime_ > finalWaveStartTime_ )
				{
					finalWaveStartTime_ = float.MaxValue;
					
					UiMgr uiMgr = GameMgr.Instance.getUiMgr();
					uiMgr.clearInfo( msgId_ );
					msgId_ = null;
				}

                int numDelayedSpawns = delayedSpawns_.Count;
                // i only advances when an entry is kept, because the removal swaps the last entry
                // into slot i, which must then be checked too; list order is not kept.
                for( int i = 0; i < numDelayedSpawns; )
                {
                    SpawningInfo sp = delayedSpawns_[i];
                    
                    sp.delay_ -= elapsedTime;
                    if( sp.delay_ <= 0.0f )
                    {
						// Clamps the stored layer to the last existing goal layer, for example 3
						// goal layers and navLayer_ 5 give layer 2.
						int navLayer = Mathf.Min( mapRef_.getGridRef().getNumberOfGoalLayers()-1, sp.navLayer_ );
                        // The spawn has no parent wave and cannot change type, and this overload
                        // does not query a path to the goal on spawn.
                        createCreature( null, sp.type_, sp.hp_, sp.def_, false, sp.pos_, navLayer );
                        
                        NavPathUtil.RemoveAtWithLastSwap( delayedSpawns_, i );
                        sp.free();
                        --numDelayedSpawns;
                    }
                    else
                    {
                        ++i;
                    }
                }
                
				// Stays true only if every wave has finished spawning after this update's tick.
				bool finishedSpawningInfos = true;
				
				// Several waves can start in the same update; this limits the start sound to one
				// play per update.
				bool playedSound = false;
				int numWaves = waveInfos_.Count;
				for( int i = 0; i < numWaves; ++i )
				{
					WaveInfo currWave = waveInfos_[i];					
					
					// Finished waves are skipped, so EventWaveEnd is broadcast only in the update
					// where finishedSpawning first becomes true.
					bool alreadyFinishedWave = currWave.finishedSpawning();
					if( !alreadyFinishedWave )
					{
						bool alreadyStartedWave = currWave.startedSpawning();
						currWave.update( elapsedTime, this );
						
						// If we havent finished spawning yet, but we were able to start spawning this round
						// Then dispatch a message saying we started a new wave
						if( currWave.startedSpawning() && !alreadyStartedWave )
						{
							// The event carries the wave's index in waveInfos_, not its start
							// time.
							EventWaveStart msg = new EventWaveStart( i );
							Game game = GameMgr.Instance.getGame();
							game.broadcastEvent( msg );
							
							// Only play it once, whenever the first wave starts
							if( !playedSound )
							{
								playedSound = true;
								Sound.SoundMgr.Instance.playSound( WaveStartSnd, 1000 );							
							}
						}	
						
						// If we havent finished spawning yet, and we finished spawning this round
						// Then post a message saying we finished the current wave
						bool finishedWave = currWave.finishedSpawning();
						if( finishedWave )
						{
							EventWaveEnd msg = new EventWaveEnd( i );
							Game game = GameMgr.Instance.getGame();
							game.broadcastEvent( msg );
						}
						else
						{
							finishedSpawningInfos = false;	
						}
					}
				}
				
				int numCreatures = creatures_.Count;
				// Dead creatures are freed and swap-removed without advancing i; live ones are
				// updated.
				for( int i = 0; i < numCreatures; )
				{
					Creature cr = creatures_[i];
					
					if( cr.isDead() )
					{
						cr.free();
						
						NavPathUtil.RemoveAtWithLastSwap( creatures_, i );
						--numCreatures;
					}
					else
					{
						cr.update( elapsedTime );
						++i;
					}
				}

				// Ending needs all three: no creatures in the list, no queued spawns, and every
				// wave finished.
				if( creatures_.Count == 0 &&
					delayedSpawns_.Count == 0 &&
					finishedSpawningInfos )
				{
					finish();
				}
			}
		}
		
		public void updateSeenCreatures()
		{
			int numWaves = waveInfos_.Count;
			for( int i = 0; i < numWaves; ++i )
			{
				WaveInfo wave = waveInfos_[i];
				// Called once per wave, so a type shared by several waves is reported more than
				// once.
				PlayerStats.Instance.seenCreature( wave.type_ );
			}
		}
		
		/// <summary>
		/// Returns the run of adjacent waves that share the start time of the first wave after
		/// lastDisplayedWave. If that wave is not in the list, the run starts at index 0. For
		/// example, start times 0, 10, 10, 20 with the wave at 0 given return the two waves at 10.
		/// If the given wave is last, the list is empty.
		/// </summary>
		public List<WaveInfo> getNextWaveInfoRefs( WaveInfo lastDisplayedWave )
		{
			List<WaveInfo> info = new List<WaveInfo>();
					
			int offset = waveInfos_.IndexOf( lastDisplayedWave );
			if( offset >= 0 )
			{
				// A value of -1 marks that no wave has been collected yet; the first wave after
				// offset sets the time the others must match.
				float currTime = -1.0f;
				int numWaves = waveInfos_.Count;
				for( int i = offset+1; i < numWaves; ++i )
				{
					WaveInfo wave = waveInfos_[i];
					if( currTime < 0 )
					{
						info.Add( wave );
						currTime = wave.startTime_;
					}
					else 
					{
						if( wave.startTime_ == currTime )
						{
							info.Add( wave );
						}
						else
						{
							break;
						}
					}
				}
			}
			else
			{
				WaveInfo wave = waveInfos_[0];
				info.Add( wave );
				
				float startTime = wave.startTime_;
				int numWaves = waveInfos_.Count;

				for( int i = 1; i < numWaves; ++i )
				{
					wave = waveInfos_[i];
					if( wave.startTime_ == startTime )
					{
						info.Add( wave );
					}
					else
					{
						break;
					}
				}
			}
			
			return info;
		}
		
		// Advance time so next wave is coming in will start
		public float skipToNextWave()
		{
			bool foundNextWave = false;
			float nextWaveTime = -1.0f;
			int numWaves = waveInfos_.Count;
			int i = 0;
			// Takes the first wave in list order whose start time is still ahead, and keeps i at
			// that index for the tick loop below.
			for(; i < numWaves; ++i )
			{
				WaveInfo wave = waveInfos_[i];
				if( currTime_ < wave.startTime_ )
				{
					foundNextWave = true;
					nextWaveTime = wave.startTime_;
					break;
				}
			}
			
			if( foundNextWave )
			{
				// Stop just short of nextWaveTime so the next wave only spawns on the following update
				float dt = nextWaveTime - currTime_;
				// Example: clock 10 s and next wave at 30 s gives dt 19.999999. A gap under 2e-6
				// is halved instead, so the clock never reaches the start time.
				if( dt < 0.000002f )
				{
					dt *= 0.5f;
				}
				else
				{
					dt -= 0.000001f;
				}
				
				currTime_ += dt;
				
				// Only waves from the found index onward are ticked by dt; creatures and queued
				// spawns are not advanced by the skip.
				for(; i < numWaves; ++i )
				{
					WaveInfo wave = waveInfos_[i];
					wave.update( dt, this );
				}
				
				// Current time has changed, update the info we display about the incoming waves below the "Incoming Waves!" text
				onSkippedTime_( dt );
				return dt;
			}
			
			// No wave lies ahead, so the clock is left unchanged.
			return 0.0f;
		}
		
		public bool canSkipToNextWave()
		{
			// The 2e-6 margin is the same threshold skipToNextWave uses. After a skip stops 1e-6
			// short of a wave, that wave no longer counts as one to skip to.
			bool foundNextWave = false;
			int numWaves = waveInfos_.Count;
			for( int i = 0; i < numWaves; ++i )
			{
				WaveInfo wave = waveInfos_[i];
				
				// Treat start times within a tiny margin of the current time as already reached,
				// otherwise the next wave will start spawning on the first update
				if( (currTime_ + 0.000002f) < wave.startTime_ )
				{
					foundNextWave = true;
					break;
				}
			}
			
			return foundNextWave;
		}
		
		/// <summary>
		/// Places the creature at a randomly chosen spawn point on nav layer 0 and asks it to query
		/// its path to the goal on spawn.
		/// </summary>
		internal Creature createCreature( WaveInfo parentWave, CreatureType type, float hp, float def, bool canChange )
		{
			int point = RandomMgr.Instance.gen_.randIntUpto( spawnPoints_.Count );
			Vector2 pnt = spawnPoints_[point];
			
			Creature cr = new Creature( pnt, mapRef_, combatEngRef_, type, hp, def, true, 0, parentWave, canChange );
			creatures_.Add( cr );
			
			return cr;
		}
		
		internal Creature createCreature( WaveInfo parentWave, CreatureType type,
			float hp, float def, bool canChange, Vector2 pos )
		{
			return createCreature( parentWave, type, hp, def, canChange, pos, 0 );
		}
		
		/// <summary>
		/// Uses the given position and layer, and the creature does not query its path to the goal
		/// on spawn.
		/// </summary>
		internal Creature createCreature( WaveInfo parentWave, CreatureType type,
			float hp, float def, bool canChange, Vector2 pos, int navLayer )
		{
			 bool queryPathToGoalOnSpawn = false;
			
			 Creature cr = new Creature( pos, mapRef_, combatEngRef_, type, hp, def, queryPathToGoalOnSpawn, navLayer, 
				parentWave, canChange );
			 creatures_.Add( cr );

			 return cr;
		}
		
		/// <summary>
		/// The creature is only created by a later update, once the delay has run down, on a layer
		/// clamped to the goal layers existing then.
		/// </summary>
		internal void createDelayedCreature( float delay, Vector2 pos, CreatureType type, float hp, float def, int navLayer )
		{
			SpawningInfo sp = new SpawningInfo( delay, pos, type, hp, def, navLayer );
			
			delayedSpawns_.Add( sp );
		}
        
        /// <summary>
        /// Layers above the removed one shift down by one, for example removing layer 1 turns 3
        /// into 2. A spawn on the removed layer itself keeps its number.
        /// </summary>
        public void onGoalRemoved( int goalLayer )
        {
            int numDelayedSpawns = delayedSpawns_.Count;
            for( int i = 0; i < numDelayedSpawns; ++i )
            {
                SpawningInfo sp = delayedSpawns_[i];
                if( sp.navLayer_ > goalLayer )
                {
                    --sp.navLayer_;
                }
            }
        }
        
        /// <summary>
        /// Any queued spawn on a layer above the new goal layer is moved onto the new layer.
        /// </summary>
        public void onGoalAdded( int goalLayer )
        {
            int numDelayedSpawns = delayedSpawns_.Count;
            for( int i = 0; i < numDelayedSpawns; ++i )
            {
                SpawningInfo sp = delayedSpawns_[i];
                if( sp.navLayer_ > goalLayer )
                {
                    sp.navLayer_ = goalLayer;
                }
            }
        }
		
		/// <summary>
		/// Skips dead creatures, which stay in creatures_ until the next update frees them.
		/// </summary>
		public List<Creature> getCreaturesInArea( Collision.CollisionShape areaShape )
		{
			List<Creature> cr = new List<Creature>();
			
			int numCreatures = creatures_.Count;
			for( int i = 0; i < numCreatures; ++i )
			{
				Creature c = creatures_[i];
				bool isDead = c.isDead();
				if( !isDead )
				{
					bool intersects = c.hitObj_.collidesWithShape( areaShape );
					if( intersects )
					{
						cr.Add( c );
					}
				}
			}
			
			return cr;
		}

		public List<Creature> getAllCreatures()
		{
			List<Creature> cr = new List<Creature>();
			
			int numCreatures = creatures_.Count;
			for( int i = 0; i < numCreatures; ++i )
			{
				Creature c = creatures_[i];
				bool isDead = c.isDead();
				if( !isDead )
				{
					cr.Add( c );
				}
			}
			
			return cr;
		}
		
		/// <summary>
		/// The random pick can be a creature that is already dead but not yet removed. The return
		/// value uses the count before the kill, so 1 gives false.
		/// </summary>
		public bool killACreature()
		{
			int numCreatures = creatures_.Count;
			if( numCreatures > 0 )
			{
				int creIdx = Util.RandomMgr.Instance.gen_.randIntUpto( numCreatures );
				Creature cr = creatures_[ creIdx ];
				cr.forceDie();
			}
			
			// Return true if there are still more creatures alive, false if this is the last one
			return numCreatures > 1;
		}

		public override void free()
		{
			base.free();
			
			// Stops goal callbacks before delayedSpawns_ is cleared and freed.
			mapRef_.getGridRef().removeGoalListener( this );
			
			ListUtil.ClearAndFree( creatures_ );
			ListUtil.ClearAndFree( delayedSpawns_ );
			ListUtil.ClearAndFree( spawnNoWallObjs_ );
		}
	
		private static List<Loadable> GetLoadables()
		{
			List<Loadable> loadables = new List<Loadable>();	   		
            
			// Get the Sound Behaviors
			loadables.Add( 
				Sound.LoadableSoundObj.CreateInstance( "SpawnSound", null, 
				LoadableUtil.SetVarByNameCallback<SpawningMgr, Sound.SoundObj>("WaveStartSnd") ) );
							
			loadables.Add( 
				Sound.LoadableSoundObj.CreateInstance( "FinalWaveSnd", null, 
				LoadableUtil.SetVarByNameCallback<SpawningMgr, Sound.SoundObj>("FinalWaveSnd") ) );

			return loadables;
		}
		
		private static LoadBehavior GetLoadBehavior()
		{
			return LoadBehavior.LOAD_IN_BACKGROUND;
		}
	}
}

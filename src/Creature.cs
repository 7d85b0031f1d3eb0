/*
 * Models one enemy that walks a navigation path toward the base, keeping a hit body, a graphic, a
 * shield visual, a lifebar and up to three ability icons at the same position. The constructor
 * copies ability flags from its CreatureType, builds either a normal or a collision-ignoring path,
 * and picks a power by type through setPower. Each update then runs by state: WALKING advances the
 * change, teleport, fly, shield and immunity timers, moves along the path, turns the graphic and
 * checks the base; KNOCKBACKED slides toward a stored point; DEAD only leaves the broadphase.
 * Death comes from the hit object's death listener through onDeath into deathCleanup, which spawns
 * ragdolls, swarmlings or a delayed zombified creature and reports to the wave and stats. free
 * releases every owned object, and the static graphics and sounds are filled in by the loadable
 * list.
 */
using System;
using System.Collections.Generic;
using Collision;
using Gfx;
using Limbo;
using Loading;
using Math;
using Nav;
using Ragdoll;
using Scene;
using Sound;
using UnityEngine;
using Util;


namespace Game
{
    /** @brief A movable, hittable target that attacks the Base if it reaches it.
    */
    public class Creature : ITrackable, IFreeable, LoadableDataObject
    {
        //constants
        private static readonly int MAX_JUMP = 10;
        /// <summary>
        /// Passed as the last argument of the jump powers in setPower: MAX_JUMP for the leader,
        /// MAX_JUMP_BOSS for the boss.
        /// </summary>
        private static readonly int MAX_JUMP_BOSS = 25;
        /// <summary>
        /// Horizontal spacing between ability icons placed side by side above the lifebar in
        /// update.
        /// </summary>
        private static readonly float ICON_BUFFER = 8f;

        /// <summary>
        /// Radius of the circle given to leader heal and stat-modifier powers; boss versions of
        /// these powers get no circle.
        /// </summary>
        internal static readonly float LEADER_BOOST_RANGE = 75f;
        /// <summary>
        /// Radius of the circle given to leader spell powers (apply-effect and duplicate).
        /// </summary>
        internal static readonly float LEADER_SPELL_RANGE = 50f;

        /// <summary>
        /// Search radius teleport uses when it is given a negative distance, as the parameterless
        /// overload does.
        /// </summary>
        private static readonly float TELEPORT_DISTANCE = 50f;
        private static readonly float TELEPORT_DELAY = 7.5f;
        /// <summary>
        /// Equals 2.5 seconds. Teleport and change timers start at a random value up to this, so
        /// the first jump comes after about 5 to 7.5 seconds of walking rather than at exactly 7.5.
        /// </summary>
        private static readonly float TELEPORT_START_DELAY = TELEPORT_DELAY / 3f;
        /// <summary>
        /// Spacing between the rings teleport searches: a distance of 50 gives ceil(50 / 10) = 5
        /// rings at 10, 20, 30, 40 and 50.
        /// </summary>
        private static readonly float TELEPORT_INTERVALS = 10f;

        /// <summary>
        /// Seconds between type changes for a creature built with canChange.
        /// </summary>
        private static readonly float CHANGE_DELAY = 10f;
        /// <summary>
        /// Seconds of being unshielded before a shield-capable creature regains a shield.
        /// </summary>
        private static readonly float SHIELD_DELAY = 7.5f;

        /// <summary>
        /// Cast interval handed to every spell power in setPower.
        /// </summary>
        private const float SPELL_DELAY = 7.5f;
        /// <summary>
        /// Flight time granted to creatures hit by a flying power through ApplyFly.
        /// </summary>
        private const float SPELL_FLY_TIME = 3.5f;
        /// <summary>
        /// Immunity time granted to minions through ApplyImmunity.
        /// </summary>
        private const float SPELL_IMMUNE_TIME = 5f;

        /// <summary>
        /// Passed to every createPath call for ground paths.
        /// </summary>
        private static readonly float MIN_MOVE_RATIO = 0.5f;

        private static readonly float KNOCKBACK_ITERATION = 2.5f;
        private static readonly float KNOCKBACK_DECEL = 250f;
        private static readonly float KNOCKBACK_SPD = 100f;
        private static readonly float KNOCKBACK_MIN_SPD = 10f;
        /// <summary>
        /// Evaluates to 100 * 100 / 250 * 0.5 = 20, the distance needed to brake from 100 to 0 at
        /// 250 per second squared, so knockback starts slowing down when 20 units from its target.
        /// </summary>
        private static readonly float KNOCKBACK_EASE_DIST = KNOCKBACK_SPD * KNOCKBACK_SPD / KNOCKBACK_DECEL * 0.5f;

        /// <summary>
        /// Walking speed gain per second; with a move speed of 30 a creature reaches full speed 0.3
        /// seconds after a knockback sets spd_ to 0.
        /// </summary>
        private static readonly float ACCELERATION = 100f;
        /// <summary>
        /// The hit object is registered with the combat engine only once the creature has lived
        /// this long.
        /// </summary>
        private static readonly float INVINCIBILITY_TIME = 0.25f;
        /// <summary>
        /// Fade time handed to the limbo manager for the graphic of a dead creature.
        /// </summary>
        private static readonly float CREATURE_FADE_TIME = 0.35f;
        /// <summary>
        /// Maximum turn rate in degrees per second for ground creatures.
        /// </summary>
        private static readonly float MAX_ROTATION = 225f;
        /// <summary>
        /// Cap on one shield grant: shield gives 20% of max HP, so any creature above 375 max HP
        /// gets 75.
        /// </summary>
        private static readonly float MAX_SHIELD = 75f;

        /// <summary>
        /// Static scratch circle, shared by all creatures and reset before each use by the
        /// constructor, change and teleport.
        /// </summary>
        private static readonly CollisionCircle Circle = new CollisionCircle(Vector2Util.ZERO, 6f);

        /// <summary>
        /// Effect added to a boss or leader each time it hits the base.
        /// </summary>
        private static readonly StatEffect HitShieldEffect = new StatEffect(StatEffectType.SLOW, 1f, 0f, 0.15f, StatSnapshot.DEFAULT_SNAPSHOT);

        //graphics resources
        private static Graphic FlyingIcon;
        private static Graphic ImmuneIcon;
        private static Graphic ZombifyIcon;

        //sound resources
        private static SoundObj TeleportSnd;
        private static SoundObj MinionDeathSnd;
        private static SoundObj LeaderDeathSnd;
        private static SoundObj BossDeathSnd;
        private static SoundObj LeaderSpawnSnd;
        private static SoundObj BossSpawnSnd;
        private static SoundObj AbilitySnd;
        private static SoundObj AbilityLoopSnd;

        //parent references
        private Base baseRef_;
        /// <summary>
        /// Grid used for building paths, for obstacle checks during knockback and for the teleport
        /// search.
        /// </summary>
        private NavGrid gridRef_;
        private CombatEngine combatEngRef_;

        //data fields
        internal CreatureType type_;
        /// <summary>
        /// Drives which branch of update runs; DEAD also guards deathCleanup so its effects happen
        /// once.
        /// </summary>
        internal CreatureState state_;

        //gfx/context fields
        private ZGroup offsetGroup_;
        private CreaturePower power_;
        private float timeAlive_;

        /// <summary>
        /// Includes gfxPosOffset_; the nav path works on positions without it.
        /// </summary>
        internal Vector2 pos_;
        /// <summary>
        /// Random per-creature offset so creatures sharing a path do not sit on top of each other;
        /// added by moveTo and removed when reading back into path space.
        /// </summary>
        private Vector2 gfxPosOffset_;
        internal HittableObject hitObj_;
        internal GraphicSceneObject gfxObj_;
        private Lifebar lifebar_;
        private GraphicSceneObject flyIcon_;
        private GraphicSceneObject zombifyIcon_;
        private GraphicSceneObject immuneIcon_;
        private Vector2 iconPos_;
        private Shield shieldObj_;

        //movement-related fields
        private float spd_;
        internal NavGridPath navPath_;

        //ability-related fields
        private bool canTeleport_;
        private bool canFly_;
        private bool canShield_;
        private bool canZombiefy_;
        private bool canChange_;
        private bool isImmune_;

        /// <summary>
        /// A duration of float.MaxValue marks a permanent ability from the type; subtracting frame
        /// times never brings it below zero.
        /// </summary>
        private float flyingDuration_;
        private float timeSinceJump_;
        private float timeSinceShield_;
        private float timeSinceChange_;
        private float immunityDuration_;

        //knockback-related fields
        private Vector2 knockbackPos_;
        private Vector2 knockbackDist_;
        private float knockbackSpd_;

        //parent wave
        private WaveInfo parentWave_;

        //death-related fields
        private bool worthPoints_;

        //pathfinding objects
        private static Vector2 BestPoint = Vector2.zero;
        private static Vector2 TestPoint = Vector2.zero;

        internal static SoundObj GetAbilitySnd()
        {
            return AbilitySnd;
        }

        internal static SoundObj GetAbilityLoopSnd()
        {
            return AbilityLoopSnd;
        }

        public static SoundObj GetTeleportSnd()
        {
            return TeleportSnd;
        }

        public static SoundObj GetMinionDeathSnd()
        {
            return MinionDeathSnd;
        }

        //loadable behavior functions
        private static List<Loadable> GetLoadables()
        {
            //create the loadable list
            List<Loadable> ret = new List<Loadable>();

            //add loadables
            ret.Add(LoadableObject.CreateInstance<Graphic>("FlyingIcon", LoadableUtil.SetVarByNameCallback<Creature, Graphic>("FlyingIcon")));
            // Each callback writes the loaded resource into the static field whose name is given,
            // so each string has to match a field name in this class exactly.
            ret.Add(LoadableObject.CreateInstance<Graphic>("ImmuneIcon", LoadableUtil.SetVarByNameCallback<Creature, Graphic>("ImmuneIcon")));
            ret.Add(LoadableObject.CreateInstance<Graphic>("ZombifyIcon", LoadableUtil.SetVarByNameCallback<Creature, Graphic>("ZombifyIcon")));

            // Sounds are created with SoundObj.DEFAULT_SOUND as their default argument and are
            // written into the sound fields by name in the same way.
            ret.Add(LoadableSoundObj.CreateInstance("TeleportSnd", SoundObj.DEFAULT_SOUND, LoadableUtil.SetVarByNameCallback<Creature, SoundObj>("TeleportSnd")));
            ret.Add(LoadableSoundObj.CreateInstance("MinionDeathSnd", SoundObj.DEFAULT_SOUND, LoadableUtil.SetVarByNameCallback<Creature, SoundObj>("MinionDeathSnd")));
            ret.Add(LoadableSoundObj.CreateInstance("LeaderDeathSnd", SoundObj.DEFAULT_SOUND, LoadableUtil.SetVarByNameCallback<Creature, SoundObj>("LeaderDeathSnd")));
            ret.Add(LoadableSoundObj.CreateInstance("BossDeathSnd", SoundObj.DEFAULT_SOUND, LoadableUtil.SetVarByNameCallback<Creature, SoundObj>("BossDeathSnd")));
            ret.Add(LoadableSoundObj.CreateInstance("LeaderSpawnSnd", SoundObj.DEFAULT_SOUND, LoadableUtil.SetVarByNameCallback<Creature, SoundObj>("LeaderSpawnSnd")));
            ret.Add(LoadableSoundObj.CreateInstance("BossSpawnSnd", SoundObj.DEFAULT_SOUND, LoadableUtil.SetVarByNameCallback<Creature, SoundObj>("BossSpawnSnd")));
            ret.Add(LoadableSoundObj.CreateInstance("AbilitySnd", SoundObj.DEFAULT_SOUND, LoadableUtil.SetVarByNameCallback<Creature, SoundObj>("AbilitySnd")));
            ret.Add(LoadableSoundObj.CreateInstance("AbilityLoopSnd", SoundObj.DEFAULT_SOUND, LoadableUtil.SetVarByNameCallback<Creature, SoundObj>("AbilityLoopSnd")));

            //return the list
            return ret;
        }

        private static LoadBehavior GetLoadBehavior()
        {
            return LoadBehavior.LOAD_IN_BACKGROUND;
        }

        /// <summary>
        /// Builds all visuals, the hit body and the path; navLayer fills the slot where later path
        /// rebuilds pass the current goal. canChange lets the creature switch type every
        /// CHANGE_DELAY seconds.
        /// </summary>
        internal Creature(Vector2 spawnPos, GameMap mapRef, CombatEngine combatEngRef, CreatureType type, float hp, float def, bool worthPoints, int navLayer, WaveInfo parentWave, bool canChange)
        {
            type_ = type;
            baseRef_ = mapRef.getBaseRef();
            combatEngRef_ = combatEngRef;

            state_ = CreatureState.WALKING;

            parentWave_ = parentWave;

            canFly_ = type_.canFly_;
            canTeleport_ = type_.canTeleport_;
            canShield_ = type_.canShield_;
            canZombiefy_ = type_.canZombify_;
            canChange_ = canChange;
            isImmune_ = type_.isImmune_;
            flyingDuration_ = 0f;
            timeSinceJump_ = 0f;
            timeSinceShield_ = 0f;
            timeSinceChange_ = 0f;

            float cellSize = mapRef.getGridRef().getCellSize();
            float creatureSize = type_.getBodySize();
            if (canChange_)
            {
                // A creature that can change uses the largest body size of its subtype, so its
                // random offset still fits the cell after it turns into a bigger type.
                creatureSize = CreatureType.GetLargestBodySizeOfSubtype(type_.getSubType());
            }
            // Example: a cell size of 20 and a body size of 6 give 10 - 6 + 1.4 = 5.4; bodies too
            // large for this give a negative value, which is clamped to 0 so there is no offset.
            float maxOffset = cellSize * 0.5f - creatureSize + 1.4f;
            maxOffset = Mathf.Max(0f, maxOffset);
            // Offset made from a random angle up to 360 and a random length up to maxOffset.
            gfxPosOffset_ = Vector2Util.Create(RandomMgr.Instance.gen_.randFloatUpto(360f), RandomMgr.Instance.gen_.randFloatUpto(maxOffset));

            // From here on pos_ holds the offset position that the visuals and the hit object use.
            pos_ = spawnPos + gfxPosOffset_;

            offsetGroup_ = ZGroup.UNITS;

            LimboMgr man = GameMgr.Instance.getLimboMgr();
            shieldObj_ = new Shield(pos_, (int)(type_.size_), 0f, SceneType.COMBAT, man, ZGroup.SHIELDS, ZGroup.SHIELDS, false, false, false, 1f, 1f, canShield_);

            // Changeable slow types get a base defence of 1 whatever def was passed, matching
            // change, which sets 1 for slow types and 0 for others.
            if (canChange && (type == CreatureType.SLOW || type == CreatureType.SLOW_LEADER || type == CreatureType.SLOW_BOSS) )
            {
                def = 1f;
            }

            float endurance = type.subType_.endurance_;
            // The zombified boss takes the leader's endurance instead of its own subtype's.
            if (type == CreatureType.ZOMBIEFIED_BOSS)
            {
                endurance = CreatureSubType.LEADER.endurance_;
            }

            // The shared circle is set to this creature's position and body size just before it is
            // handed to the hit object.
            Circle.reset(pos_, type_.getBodySize());

            hitObj_ = new HittableObject(Team.ENEMY, Circle, hp, 0, def, type.res_, endurance);
            // The same method group is removed again in deathCleanup, so the listener fires at
            // most once per cleanup.
            hitObj_.addDeathListener(onDeath);

            if (canFly_)
            {
                offsetGroup_ = ZGroup.FLYING_UNITS;
                // Type-given flight never runs out, because the timer starts at float.MaxValue.
                flyingDuration_ = float.MaxValue;
            }

            if (canTeleport_)
            {
                // Random start so the first teleport comes sooner than a full TELEPORT_DELAY.
                timeSinceJump_ = RandomMgr.Instance.gen_.randFloatUpto(TELEPORT_START_DELAY);
            }

            if (canShield_) {
                // Shield-capable creatures start with a shield, and the regain timer starts from
                // zero.
                shield();
                timeSinceShield_ = 0f;
            }

            if (isImmune_)
            {
                hitObj_.setImmune(true);
                // Type-given immunity is permanent for the same reason as type-given flight.
                immunityDuration_ = float.MaxValue;
            }

            if (canChange_)
            {
                // The change timer gets the same random head start as the teleport timer.
                timeSinceChange_ = RandomMgr.Instance.gen_.randFloatUpto(TELEPORT_START_DELAY);
            }

            gfxObj_ = new GraphicSceneObject(type_.gfx_, SceneType.COMBAT, spawnPos, offsetGroup_, pos_.y);

            SceneMgr.Instance.addSceneObject(gfxObj_);

            AABBox dims = ViewportType.COMBAT_AREA.getDims();
            lifebar_ = new Lifebar(pos_, SceneType.COMBAT, dims, type_.lifebarType_, hitObj_.getSpRatio());
            lifebar_.moveTo(pos_);

            SceneMgr.Instance.addSceneObject(lifebar_);

            // The icons are created here but not added to the scene; update adds and removes them
            // as abilities come and go.
            flyIcon_ = new GraphicSceneObject(FlyingIcon, SceneType.COMBAT, ZGroup.LIFEBARS);
            zombifyIcon_ = new GraphicSceneObject(ZombifyIcon, SceneType.COMBAT, ZGroup.LIFEBARS);
            immuneIcon_ = new GraphicSceneObject(ImmuneIcon, SceneType.COMBAT, ZGroup.LIFEBARS);

            spd_ = type.moveSpd_;

            gridRef_ = mapRef.getGridRef();
            if (canFly_) {
                // Flying creatures get a path that ignores collisions; only ground creatures face
                // their path's direction at spawn.
                navPath_ = gridRef_.createPathIgnoreCollisions(pos_, navLayer);
            }
            else{
                navPath_ = gridRef_.createPath(spawnPos, navLayer, true, MIN_MOVE_RATIO);
                float angle = navPath_.getOrientation();
                gfxObj_.setOrientation(angle);
                hitObj_.setOrientation(angle);
                shieldObj_.setOrientation(angle);
            }

            // Must run after pos_ is set, because leader powers build their range circle at pos_.
            setPower(type_);

            knockbackSpd_ = KNOCKBACK_SPD;

            worthPoints_ = worthPoints;

            timeAlive_ = 0f;

            //spawn sound
            if (type_.subType_ == CreatureSubType.LEADER)
            {
                SoundMgr.Instance.playSound(LeaderSpawnSnd);
            }
            else if (type_.subType_ == CreatureSubType.BOSS)
            {
                SoundMgr.Instance.playSound(BossSpawnSnd);
            }
        }

        //booster callbacks
        private static void ApplyFly(Creature creature)
        {
            // Callback for flying powers; bosses and leaders in range are not affected.
            if (creature.type_.subType_ != CreatureSubType.BOSS && creature.type_.subType_ != CreatureSubType.LEADER)
            {
                creature.fly(SPELL_FLY_TIME);
            }
        }

        private static void ApplyJump(Creature creature)
        {
            if (creature.type_.subType_ != CreatureSubType.BOSS && creature.type_.subType_ != CreatureSubType.LEADER)
            {
                // Callback for jump powers: the creature jumps to the best point near it, as a
                // bonus for its path.
                creature.teleport();
            }
        }

        private static void ApplyShield(Creature creature)
        {
            if (creature.type_.subType_ != CreatureSubType.BOSS && creature.type_.subType_ != CreatureSubType.LEADER)
            {
                creature.shield();
            }
        }

        private static void ApplyDuplicate(Creature creature)
        {
            // Duplicate, zombify and immunity callbacks act only on MINION; SUB_MINION and
            // stronger subtypes are left alone.
            if (creature.type_.subType_ == CreatureSubType.MINION)
            {
                creature.duplicate();
            }
        }

        private static void ApplyZombify(Creature creature)
        {
            if (creature.type_.subType_ == CreatureSubType.MINION)
            {
                creature.zombify();
            }
        }

        private static void ApplyImmunity(Creature creature)
        {
            if (creature.type_.subType_ == CreatureSubType.MINION)
            {
                creature.immune(SPELL_IMMUNE_TIME);
            }
        }

        //updates creature state, movement and abilities
        public void update(float elapsedTime)
        {

            // Runs only on the frame where timeAlive_ crosses 0.25, e.g. 0.2 + 0.1; until then the
            // combat engine does not have this hit object.
            if (timeAlive_ < INVINCIBILITY_TIME && timeAlive_ + elapsedTime >= INVINCIBILITY_TIME)
            {
                combatEngRef_.addHittableObject(hitObj_);
            }

            timeAlive_ += elapsedTime;

            if (state_ == CreatureState.WALKING)
            {
                // Reads back the hit object's position and removes the offset to get the
                // path-space position for the navigator.
                pos_ = hitObj_.getPosition();
                pos_ -= gfxPosOffset_;

                //update navigator position
                navPath_.setPosition(pos_);

                bool teleported = false;

                //change
                if (canChange_)
                {
                    timeSinceChange_ += elapsedTime;
                    // The while loop lets one long frame fire several changes and keep the rest: a
                    // timer of 9 plus a frame of 12 gives two changes and leaves 1.
                    while (timeSinceChange_ >= CHANGE_DELAY) {
                        timeSinceChange_ -= CHANGE_DELAY;
                        change();
                    }
                }

                //teleport if possible
                if (canTeleport_)
                {
                    timeSinceJump_ += elapsedTime;
                    // Same catch-up loop as change; teleported also stops the obstruction
                    // animation and the turn smoothing below in this frame.
                    while(timeSinceJump_ >= TELEPORT_DELAY){
                        timeSinceJump_ -= TELEPORT_DELAY;
                        teleport();
                        teleported = true;
                    }                    
                }

                //update speed
                spd_ += ACCELERATION * elapsedTime;
                if (spd_ > type_.moveSpd_)
                {
                    spd_ = type_.moveSpd_;
                }

                //moving
                float slowRatio = hitObj_.getValue(StatType.SPD);
                // The SPD stat value scales both distance and animation speed: a ratio of 0.5,
                // speed 30 and a 0.1 s frame move 1.5 units.
                float dist = slowRatio * (spd_ * elapsedTime);
                bool obstructed = false;
                // move reports whether the end of the path has been reached and sets obstructed
                // when the path was blocked.
                bool atGoal = navPath_.move(dist, ref obstructed);
                gfxObj_.setTimeRatio(slowRatio);
                Vector2 navPos = navPath_.getPosition();

                //teleport anim
                if (!teleported && obstructed)
                {
                    // A blocked path plays the teleport effect, unless a real teleport already
                    // played it this frame.
                    playTeleportAnim();
                    teleported = true;
                }

                //position
                pos_ = navPos;

                // moveTo adds the offset back and moves the hit object, graphic, shield and
                // lifebar together.
                moveTo(pos_);

                //update power
                if (power_ != null)
                {
                    // The power is ticked only while walking, so its timers stop during knockback.
                    power_.update(elapsedTime);
                }

                //update lifebar
                float hpRatio = hitObj_.getHpRatio();
                float spRatio = hitObj_.getSpRatio();
                lifebar_.setLifebarRatio(hpRatio);
                lifebar_.setShieldbarRatio(spRatio);
                lifebar_.update(elapsedTime);

                //update flying
                if (canFly_)
                {
                    // Counts down only spell-given flight in practice; when it runs out, a ground
                    // path to the same goal replaces the collision-ignoring one and the graphic
                    // returns to the ground Z group.
                    flyingDuration_ -= elapsedTime;
                    if (flyingDuration_ < 0f)
                    {
                        canFly_ = false;
                        int currentGoal = navPath_.getCurrentGoal();
                        navPath_.free();
                        navPath_ = gridRef_.createPath(pos_, currentGoal, false, MIN_MOVE_RATIO);
                        gfxObj_.setZGroup(ZGroup.UNITS);
                        gfxObj_.setZIndex(pos_.y);
                        offsetGroup_ = ZGroup.UNITS;
                    }
                }

                //update angle
                if (!canFly_)
                {
                    float currentAngle = gfxObj_.getOrientation();
                    float newAngle = navPath_.getOrientation();

                    if (!teleported)
                    {
                        // The difference is wrapped into -180 to 180 so the turn goes the short
                        // way: from 350 to 10 gives -340, wrapped to +20.
                        float diff = newAngle - currentAngle;
                        if (diff < -180f)
                        {
                            diff += 360f;
                        }
                        else if (diff > 180f)
                        {
                            diff -= 360f;
                        }

                        // The turn is clamped to 225 degrees per second: in a 0.05 s frame at most
                        // 11.25, so the example turns to 361.25 this frame and finishes next
                        // frame.
                        float maxDiff = MAX_ROTATION * elapsedTime;
                        if (diff > 0f && diff > maxDiff)
                        {
                            diff = maxDiff;
                        }
                        else if (diff < 0f && diff < -maxDiff)
                        {
                            diff = -maxDiff;
                        }
                        // After a teleport the graphic snaps straight to the path direction
                        // instead of turning.
                        newAngle = currentAngle + diff;
                    }
                    gfxObj_.setOrientation(newAngle);
                    hitObj_.setOrientation(newAngle);
                    shieldObj_.setOrientation(newAngle);
                }

                //update shield
                bool isShielded = hitObj_.isShielded();

                if (canShield_)
                {
                    if (!isShielded) {
                        timeSinceShield_ += elapsedTime;
                        if (timeSinceShield_ >= SHIELD_DELAY)
                        {
                            timeSinceShield_ -= SHIELD_DELAY;
                            shield();
                        }
                    }
                }

                // The shield visual is turned off when the hit object reported no shield.
                if (!isShielded)
                {
                    shieldObj_.deactivate();
                }

                shieldObj_.update(elapsedTime);

                //update immunity
                if (isImmune_)
                {
                    // Counts down spell-given immunity and clears it on the hit object when it
                    // ends; type immunity starts at float.MaxValue and never ends.
                    immunityDuration_ -= elapsedTime;
                    if (immunityDuration_ < 0f)
                    {
                        isImmune_ = false;
                        hitObj_.setImmune(false);
                    }
                }

                //configure icons
                int numIcons = 0;
                // An icon shows only for an ability the creature has but its type lacks; numIcons
                // counts them for centring.
                if (canFly_ && !type_.canFly_)
                {
                    numIcons++;
                    if (!flyIcon_.inScene())
                    {
                        SceneMgr.Instance.addSceneObject(flyIcon_);
                    }
                }
                else
                {
                    flyIcon_.removeFromScene();
                }

                if (canZombiefy_ && !type_.canZombify_)
                {
                    numIcons++;
                    if (!zombifyIcon_.inScene())
                    {
                        SceneMgr.Instance.addSceneObject(zombifyIcon_);
                    }
                }
                else
                {
                    zombifyIcon_.removeFromScene();
                }

                if (isImmune_ && !type_.isImmune_)
                {
                    numIcons++;
                    if (!immuneIcon_.inScene())
                    {
                        SceneMgr.Instance.addSceneObject(immuneIcon_);
                    }
                }
                else
                {
                    immuneIcon_.removeFromScene();
                }
                
                //position icons
                if (numIcons > 0)
                {
                    // The y part comes from the lifebar type's offset; x is centred on the
                    // creature: with 3 icons the first is at x - 7, then x + 1 and x + 9, in the
                    // order fly, zombify, immune.
                    iconPos_ = type_.lifebarType_.getOffset();
                    iconPos_.x = pos_.x - (numIcons - 1) * 0.5f * ICON_BUFFER + 1f;
                    iconPos_.y = pos_.y - iconPos_.y;

                    if (canFly_ && !type_.canFly_)
                    {
                        flyIcon_.moveTo(iconPos_);
                        iconPos_.x += ICON_BUFFER;
                    }
                    if (canZombiefy_ && !type_.canZombify_)
                    {
                        zombifyIcon_.moveTo(iconPos_);
                        iconPos_.x += ICON_BUFFER;
                    }
                    if (isImmune_ && !type_.isImmune_)
                    {
                        immuneIcon_.moveTo(iconPos_);
                    }
                }

                //check collision
                if (atGoal || baseRef_.collidesWith(hitObj_))
                {
                    baseRef_.hit(type_ == CreatureType.SWARMLING);

                    // A boss takes 20% of max HP as true damage per hit (200 for 1000 max HP) and
                    // is slowed, and it keeps walking.
                    if (type_.subType_ == CreatureSubType.BOSS)
                    {
                        float maxHp = hitObj_.getMaxHp();
                        float damage = maxHp / 5;
                        hitObj_.applyTrueDmg(damage);
                        hitObj_.addStatEffect(HitShieldEffect);
                    }
                    else if (type_.subType_ == CreatureSubType.LEADER)
                    {
                        // A leader takes 50% of max HP per hit.
                        float maxHp = hitObj_.getMaxHp();
                        float damage = maxHp / 2;
                        hitObj_.applyTrueDmg(damage);
                        hitObj_.addStatEffect(HitShieldEffect);
                    }
                    else
                    {
                        // Other creatures are removed without a natural death, so onDeath does not
                        // run: no energy drop, no swarmlings and no zombie, though a kill is still
                        // counted when worthPoints_ is set.
                        deathCleanup(false);
                    }
                }
            }
            else if (state_ == CreatureState.KNOCKBACKED)
            {
                // pos_ holds the offset position while knocked back, so the offset is removed to
                // compare with the path-space target.
                pos_.x -= gfxPosOffset_.x;
                pos_.y -= gfxPosOffset_.y;

                //move towards goal
                knockbackDist_.x = knockbackPos_.x - pos_.x;
                knockbackDist_.y = knockbackPos_.y - pos_.y;

                float distanceToGoal = knockbackDist_.magnitude;
                knockbackDist_.Normalize();

                // Full speed of 100 until within 20 units of the target, then braking at 250 per
                // second squared, never below 10, so the creature always arrives.
                if (distanceToGoal <= KNOCKBACK_EASE_DIST)
                {
                    knockbackSpd_ -= KNOCKBACK_DECEL * elapsedTime;
                    if (knockbackSpd_ < KNOCKBACK_MIN_SPD)
                    {
                        knockbackSpd_ = KNOCKBACK_MIN_SPD;
                    }
                }
                else
                {
                    knockbackSpd_ = KNOCKBACK_SPD;
                }

                float distanceToMove = knockbackSpd_ * elapsedTime;

                // Arrival snaps to the target, restarts the animation and sets walking speed to 0
                // so the creature speeds up again; type-fliers face angle 0 again.
                if (distanceToGoal <= distanceToMove)
                {
                    //stop
                    pos_.x = knockbackPos_.x;
                    pos_.y = knockbackPos_.y;
                    state_ = CreatureState.WALKING;
                    gfxObj_.resume();
                    if (type_.canFly_)
                    {
                        gfxObj_.setOrientation(0f);
                    }
                    spd_ = 0f;
                }
                else
                {
                    // The navigator is not updated here; the next WALKING frame sets it from the
                    // hit object's position.
                    pos_.x += knockbackDist_.x * distanceToMove;
                    pos_.y += knockbackDist_.y * distanceToMove;
                }

                //update lifebar
                float hpRatio = hitObj_.getHpRatio();
                float spRatio = hitObj_.getSpRatio();
                lifebar_.setLifebarRatio(hpRatio);
                lifebar_.setShieldbarRatio(spRatio);
                lifebar_.update(elapsedTime);

                moveTo(pos_);
            }
            else if (state_ == CreatureState.DEAD)
            {
                // Runs every frame while the dead creature is still updated.
                hitObj_.removeFromBroadphase();
            }
        }

        internal bool isWorthPoints()
        {
            return worthPoints_;
        }

        /// <summary>
        /// Takes a path-space position and adds the offset before moving all parts.
        /// </summary>
        internal void moveTo(Vector2 pos)
        {
            pos_.x = pos.x + gfxPosOffset_.x;
            pos_.y = pos.y + gfxPosOffset_.y;

            hitObj_.moveTo(pos_);
            gfxObj_.moveTo(pos_);
            shieldObj_.moveTo(pos_);
            lifebar_.moveTo(pos_);

            //update gfx z
            gfxObj_.setZIndex(pos_.y);
        }

        /// <summary>
        /// Unlike moveTo, adds the delta straight to the already offset position.
        /// </summary>
        internal void move(Vector2 dist)
        {
            pos_.x += dist.x;
            pos_.y += dist.y;
            hitObj_.moveTo(pos_);
            gfxObj_.moveTo(pos_);
            shieldObj_.moveTo(pos_);
            lifebar_.moveTo(pos_);

            //update gfx z
            gfxObj_.setZIndex(pos_.y);
        }

        public Vector2 getPosition()
        {
            // Returns the hit object's position, which includes the offset.
            return hitObj_.getPosition();
        }

        public bool equals(ITrackable o)
        {
            // Matches either this creature or its own hit object.
            return o == this || hitObj_.equals(o);
        }

        public Vector2 getDirection()
        {
            // Unit vector along the current path direction.
            float angle = navPath_.getOrientation();
            return Vector2Util.Create(angle, 1f);
        }

        public float getEndurance() {
            return hitObj_.getEndurance();
        }

        public void showAction()
        {
            ActionAnimation anim = new ActionAnimation(this);
            LimboMgr limboMgr = GameMgr.Instance.getLimboMgr();
            limboMgr.sendUpdatedObj(anim);
        }

        /// <summary>
        /// dist is the full push vector; with testObstacles the push stops before the first
        /// obstacle or off-grid cell, otherwise it goes the full distance and is only clamped to
        /// the grid bounds.
        /// </summary>
        public void knockback(Vector2 dist, bool testObstacles)
        {
            if (testObstacles)
            {
                //move closer to goal by some intervals, preventing going through obstacles
                float distance = dist.magnitude;
                dist.Normalize();
                Vector2 knockbackVec2 = pos_ - gfxPosOffset_;

                // At least 10 steps of at most 2.5: a push of 30 makes 12 steps of 2.5, a push of
                // 5 makes 10 steps of 0.5.
                int numIntervals = Mathf.Max(10, Mathf.CeilToInt(distance / KNOCKBACK_ITERATION));
                float subDist = distance / numIntervals;
                for (int i = 1; i <= numIntervals; i++)
                {
                    knockbackPos_ = pos_ + dist * subDist * i - gfxPosOffset_;
                    NavGridCell cellObj = gridRef_.getCell(knockbackPos_);
                    if (cellObj != null && !cellObj.isObstacle())
                    {
                        // Keeps the last free step; if the first step is blocked the target stays
                        // at the current path position.
                        knockbackVec2 = knockbackPos_;
                    }
                    else
                    {
                        break;
                    }
                }

                knockbackPos_ = knockbackVec2;
            }
            else
            {
                knockbackPos_ = pos_ + dist - gfxPosOffset_;
            }

            // Both branches clamp the target to the grid bounds.
            gridRef_.getBounds().clampPos(ref knockbackPos_);

            knockbackSpd_ = KNOCKBACK_SPD;

            //update state
            state_ = CreatureState.KNOCKBACKED;

            float knockbackAngle = Vector2Util.GetOrientation(dist);

            // The animation is restarted and then held still until the knockback ends, where
            // update resumes it.
            gfxObj_.restart();
            gfxObj_.stop();

            // Type-fliers keep their orientation; ground creatures face the push direction.
            if (!type_.canFly_)
            {
                gfxObj_.setOrientation(knockbackAngle);
            }
        }

        public void fly(float duration)
        {
            //update duration
            if (duration > flyingDuration_)
            {
                flyingDuration_ = duration;
            }

            //update flying
            if (!canFly_)
            {
                canFly_ = true;
                // Switching to flight rebuilds a collision-ignoring path to the same goal and
                // faces along it.
                int currentGoal = navPath_.getCurrentGoal();
                navPath_.free();
                navPath_ = gridRef_.createPathIgnoreCollisions(pos_, currentGoal);
                float newAngle = navPath_.getOrientation();
                gfxObj_.setOrientation(newAngle);
                hitObj_.setOrientation(newAngle);
                shieldObj_.setOrientation(newAngle);
                gfxObj_.setZGroup(ZGroup.FLYING_UNITS);
                offsetGroup_ = ZGroup.FLYING_UNITS;
            }
        }

        public void zombify()
        {
            // Only sets the flag; deathCleanup reads it to spawn a delayed zombified creature.
            canZombiefy_ = true;
        }

        public void shield()
        {
            float maxHp = hitObj_.getMaxHp();
            // 20% of max HP capped at 75: 200 max HP gives 40, 500 gives 100 and is capped at 75.
            float shield = maxHp * 0.2f;
            if (shield > MAX_SHIELD)
            {
                shield = MAX_SHIELD;
            }
            hitObj_.addShield(shield);
            shieldObj_.activate();
        }

        public void duplicate()
        {
            //deal 40% of current remaining HP as damage
            float hp = hitObj_.getHp();
            // Example: 50 current HP takes 20 true damage and keeps 30, which the copy also gets.
            hp *= 0.40f;
            hitObj_.applyTrueDmg(hp);

            //spawn
            hp = hitObj_.getHp();

            float angle = RandomMgr.Instance.gen_.randFloatUpto(360f);
            // The copy is pushed three body sizes away at a random angle, with no obstacle check.
            Vector2 dist = new Vector2(type_.size_ * 3f, 0f);
            dist = Vector2Util.RotateCopy(dist, angle);

            //spawn a creature in its place
            int currentGoal = navPath_.getCurrentGoal();
            SpawningMgr spawningMgr = GameMgr.Instance.getSpawningMgr();
            // The copy shares the wave, type, change flag and goal, and is created with defence 0.
            Creature newCreature = spawningMgr.createCreature(parentWave_, type_, hp, 0f, canChange_, pos_, currentGoal);
            newCreature.knockback(dist, false);
        }
       
        public bool isImmune()
        {
            return isImmune_;
        }

        public void immune(float duration)
        {
            //update duration
            if (duration > immunityDuration_)
            {
                immunityDuration_ = duration;
            }

            //update immunity
            if (!isImmune_)
            {
                isImmune_ = true;
                hitObj_.setImmune(true);
            }
        }

        /// <summary>
        /// Does nothing without a parent wave, since the wave picks the next type.
        /// </summary>
        public void change()
        {
            if (parentWave_ != null)
            {
                CreatureType nextType = parentWave_.getNextType(type_);

                if (nextType == CreatureType.SLOW || nextType == CreatureType.SLOW_LEADER || nextType == CreatureType.SLOW_BOSS)
                {
                    hitObj_.setBaseDef(1f);
                }
                else 
                {
                    hitObj_.setBaseDef(0f);
                }
                hitObj_.setBaseRes(nextType.res_);

                Circle.reset(pos_, nextType.getBodySize());
                hitObj_.setShape(Circle);

                canTeleport_ = nextType.canTeleport_;
                canShield_ = nextType.canShield_;
                // Teleport and shield come only from the new type; fly, zombify and immunity keep
                // a spell-given grant (the flag set while the old type lacked it) but drop one
                // that came from the old type.
                canFly_ = nextType.canFly_ || (!type_.canFly_ && canFly_);
                canZombiefy_ = nextType.canZombify_ || (!type_.canZombify_ && canZombiefy_);
                isImmune_ = nextType.isImmune_ || (!type_.isImmune_ && isImmune_);
                hitObj_.setImmune(isImmune_);
                if (!isImmune_)
                {
                    immunityDuration_ = 0f;
                }

                LimboMgr manager = GameMgr.Instance.getLimboMgr();

                // The shield visual is rebuilt at the new size and stays active if the old one
                // was.
                Shield newShield = new Shield(pos_, (int)(nextType.size_), 0f, SceneType.COMBAT, manager, ZGroup.SHIELDS, ZGroup.SHIELDS, false, false, false, 1f, 1f, shieldObj_.isActive());
                shieldObj_.free();
                shieldObj_ = newShield;

                gfxObj_.setGraphic(nextType.gfx_);
                // type_ is updated only after the old shield is replaced, as the next lines
                // compare against it.
                type_ = nextType;

                // The old power is freed before setPower, so types without a power end with none.
                if (power_ != null)
                {
                    power_.free();
                    power_ = null;
                }

                float angle;
                int currentGoal = navPath_.getCurrentGoal();
                navPath_.free();
                if (canFly_)
                {
                    offsetGroup_ = ZGroup.FLYING_UNITS;
                    navPath_ = gridRef_.createPathIgnoreCollisions(pos_, currentGoal);

                    // A new type that flies by itself gets permanent flight and faces angle 0;
                    // spell-given flight keeps its remaining time.
                    if (type_.canFly_)
                    {
                        flyingDuration_ = float.MaxValue;
                        angle = 0f;
                    }
                    else
                    {
                        angle = navPath_.getOrientation();
                    }
                }
                else
                {
                    navPath_ = gridRef_.createPath(pos_, currentGoal, true, MIN_MOVE_RATIO);
                    angle = navPath_.getOrientation();
                }
                gfxObj_.setOrientation(angle);
                hitObj_.setOrientation(angle);
                shieldObj_.setOrientation(angle);

                if (canTeleport_)
                {
                    timeSinceJump_ = RandomMgr.Instance.gen_.randFloatUpto(TELEPORT_START_DELAY);
                }

                if (canShield_)
                {
                    shield();
                    timeSinceShield_ = 0f;
                }

                // The new type's own immunity is made permanent; a kept spell immunity keeps its
                // duration.
                if (nextType.isImmune_)
                {
                    hitObj_.setImmune(true);
                    immunityDuration_ = float.MaxValue;
                }

                setPower(type_);
            }
        }

        /// <summary>
        /// Sets type_ and picks a power: boss powers act without a range, leader powers get a
        /// circle at the current position. Types not listed leave power_ as it was, null on both
        /// paths that call this.
        /// </summary>
        private void setPower(CreatureType type)
        {
            type_ = type;

            if (type_ == CreatureType.NORMAL_BOSS)
            {
                power_ = new CreaturePowerHeal(this, 0.1f, 5f);
            }
            else if (type == CreatureType.NORMAL_LEADER)
            {
                Collision.CollisionCircle range = new CollisionCircle(pos_, LEADER_BOOST_RANGE);
                power_ = new CreaturePowerHeal(this, 0.1f, 5f, range);
            }
            else if (type_ == CreatureType.FAST_BOSS)
            {
                StatModifier modifier = new StatModifier(0f, 1.25f);
                power_ = new CreaturePowerStatModifier(this, StatType.SPD, modifier);
            }
            else if (type_ == CreatureType.FAST_LEADER)
            {
                StatModifier modifier = new StatModifier(0f, 1.25f);
                Collision.CollisionCircle range = new CollisionCircle(pos_, LEADER_BOOST_RANGE);
                power_ = new CreaturePowerStatModifier(this, StatType.SPD, modifier, range);
            }
            else if (type_ == CreatureType.SLOW_BOSS)
            {
                StatModifier modifier = new StatModifier(2f, 1f);
                power_ = new CreaturePowerStatModifier(this, StatType.DEF, modifier);
            }
            else if (type_ == CreatureType.SLOW_LEADER)
            {
                StatModifier modifier = new StatModifier(2f, 1f);
                Collision.CollisionCircle range = new CollisionCircle(pos_, LEADER_BOOST_RANGE);
                power_ = new CreaturePowerStatModifier(this, StatType.DEF, modifier, range);
            }
            else if (type_ == CreatureType.TANK_BOSS)
            {
                StatModifier modifier = new StatModifier(0.15f, 1f);
                power_ = new CreaturePowerStatModifier(this, StatType.RES, modifier);
            }
            else if (type_ == CreatureType.TANK_LEADER)
            {
                StatModifier modifier = new StatModifier(0.15f, 1f);
                Collision.CollisionCircle range = new CollisionCircle(pos_, LEADER_BOOST_RANGE);
                power_ = new CreaturePowerStatModifier(this, StatType.RES, modifier, range);
            }
            else if (type_ == CreatureType.FLYING_BOSS)
            {
                power_ = new CreaturePowerApplyEffect(this, SPELL_DELAY, ApplyFly);
            }
            else if (type_ == CreatureType.FLYING_LEADER)
            {
                Collision.CollisionCircle range = new CollisionCircle(pos_, LEADER_SPELL_RANGE);
                power_ = new CreaturePowerApplyEffect(this, SPELL_DELAY, ApplyFly, range);
            }
            else if (type_ == CreatureType.JUMP_BOSS)
            {
                power_ = new CreaturePowerApplyEffect(this, SPELL_DELAY, ApplyJump, MAX_JUMP_BOSS);
            }
            else if (type_ == CreatureType.JUMP_LEADER)
            {
                Collision.CollisionCircle range = new CollisionCircle(pos_, LEADER_SPELL_RANGE);
                power_ = new CreaturePowerApplyEffect(this, SPELL_DELAY, ApplyJump, range, MAX_JUMP);
            }
            else if (type_ == CreatureType.SHIELD_BOSS)
            {
                power_ = new CreaturePowerApplyEffect(this, SPELL_DELAY, ApplyShield);
            }
            else if (type_ == CreatureType.SHIELD_LEADER)
            {
                Collision.CollisionCircle range = new CollisionCircle(pos_, LEADER_SPELL_RANGE);
                power_ = new CreaturePowerApplyEffect(this, SPELL_DELAY, ApplyShield, range);
            }
            else if (type_ == CreatureType.SWARM_BOSS)
            {
                power_ = new CreaturePowerDuplicate(this, SPELL_DELAY);
            }
            else if (type_ == CreatureType.SWARM_LEADER)
            {
                Collision.CollisionCircle range = new CollisionCircle(pos_, LEADER_SPELL_RANGE);
                power_ = new CreaturePowerDuplicate(this, SPELL_DELAY, range);
            }
            else if (type_ == CreatureType.ZOMBIE_BOSS)
            {
                power_ = new CreaturePowerApplyEffect(this, SPELL_DELAY, ApplyZombify);
            }
            else if (type_ == CreatureType.ZOMBIE_LEADER)
            {
                Collision.CollisionCircle range = new CollisionCircle(pos_, LEADER_SPELL_RANGE);
                power_ = new CreaturePowerApplyEffect(this, SPELL_DELAY, ApplyZombify, range);
            }
            else if (type_ == CreatureType.IMMUNE_BOSS)
            {
                power_ = new CreaturePowerApplyEffect(this, SPELL_DELAY, ApplyImmunity);
            }
            else if (type_ == CreatureType.IMMUNE_LEADER)
            {
                Collision.CollisionCircle range = new CollisionCircle(pos_, LEADER_SPELL_RANGE);
                power_ = new CreaturePowerApplyEffect(this, SPELL_DELAY, ApplyImmunity, range);
            }
        }

        /// <summary>
        /// Searches rings around the creature and jumps to the sample that gets it closest to the
        /// goal (beneficial) or farthest from it; with no better sample it stays put but still
        /// plays the effect.
        /// </summary>
        public void teleport(float distance, bool beneficial)
        {

            // Any negative distance means the default of 50.
            if (distance < 0f)
            {
                distance = TELEPORT_DISTANCE;
            }

            int currentGoal = navPath_.getCurrentGoal();

            float currentBestDist = gridRef_.getDistanceFromGoal(pos_, currentGoal);

            BestPoint.x = pos_.x;
            BestPoint.y = pos_.y;

            Circle.reset(pos_, type_.getBodySize());

            float intervalSize = TELEPORT_INTERVALS;
            // The default distance gives 5 rings of 16 points at 22.5 degree steps, 80 samples; a
            // distance of 0 gives no rings, so nothing moves.
            for (int i = Mathf.CeilToInt(distance / intervalSize), j = 1; j <= i; j++)
            {
                float intervalDist = (distance / i) * j;

                //split into 16 intervals
                int segments = 16;
                for (int k = 0; k < segments; k++)
                {
                    float segmentAngle = 360f / segments * k * Mathf.Deg2Rad;
                    TestPoint.x = (pos_.x + Mathf.Cos(segmentAngle) * intervalDist);
                    TestPoint.y = (pos_.y + Mathf.Sin(segmentAngle) * intervalDist);

                    Circle.moveTo(TestPoint);

                    // The sample circle is moved by the offset before testing the base, as the
                    // body would be.
                    Circle.move(gfxPosOffset_);

                    if (baseRef_.collidesWithShape(Circle))
                    {
                        //invalid position 
                        continue;
                    }

                    float bestDist = float.MaxValue;
                    // Samples out of bounds or walled for the current goal are skipped; only a
                    // strictly better distance replaces the best point.
                    if (gridRef_.isInBounds(TestPoint) && !gridRef_.isWalledPos(TestPoint, currentGoal))
                    {
                        bestDist = gridRef_.getDistanceFromGoal(TestPoint, currentGoal);
                        if (beneficial)
                        {
                            if (bestDist < currentBestDist)
                            {
                                currentBestDist = bestDist;
                                BestPoint.x = TestPoint.x;
                                BestPoint.y = TestPoint.y;
                            }
                        }
                        else
                        {
                            if (bestDist > currentBestDist)
                            {
                                currentBestDist = bestDist;
                                BestPoint.x = TestPoint.x;
                                BestPoint.y = TestPoint.y;
                            }
                        }
                    }

                }
            }

            navPath_.setPosition(BestPoint);
            playTeleportAnim();
            // moveTo adds the offset, and the navigator is moved to the same point first so the
            // path continues from there.
            moveTo(BestPoint);
        }

        public void teleport()
        {
            teleport(-1f, true);
        }

        public void teleport(float distance)
        {
            teleport(distance, true);
        }

        private void playTeleportAnim()
        {
            // A clone of the current graphic is left behind as an afterimage and faded out by the
            // limbo manager.
            GraphicSceneObject lighterObj = gfxObj_.Clone() as GraphicSceneObject;

            ITracker teleportFollowing = new HittableTarget(hitObj_);
            LimboMgr limboMgr = GameMgr.Instance.getLimboMgr();
            // The final flag is true for bosses and leaders.
            TeleportAnimation anim = new TeleportAnimation(pos_, teleportFollowing, SceneType.COMBAT, ZGroup.PARTICLES, type_.getDescColor(), type_.subType_ == CreatureSubType.BOSS || type_.subType_ == CreatureSubType.LEADER, limboMgr);

            SceneMgr.Instance.addSceneObject(lighterObj);
            limboMgr.sendUpdatedObj(anim);
            limboMgr.sendFadableObj(lighterObj, TeleportAnimation.FADE_OUT_TIME);

            teleportFollowing.free();

            SoundMgr.Instance.playSound(TeleportSnd);
        }

        public bool isDead()
        {
            return state_ == CreatureState.DEAD;
        }

        internal void forceDie()
        {
            // Goes through the hit object, whose death listener leads to onDeath.
            hitObj_.forceDie();
        }

        /// <summary>
        /// natural is true for deaths from the hit object and false when the creature reaches the
        /// base; the state check lets the visual, spawn and sound steps run once.
        /// </summary>
        private void deathCleanup(bool natural)
        {
            if (state_ != CreatureState.DEAD)
            {
                pos_ = hitObj_.getPosition();

                LimboMgr man = GameMgr.Instance.getLimboMgr();

                RagdollParticleObject ragdoll = RagdollMgr.Instance.createRagdollParticleObject(type_.ragdollType_, pos_);
                man.sendFinishableObj(ragdoll);

                if (type_.subType_ == CreatureSubType.SUB_MINION || type_.subType_ == CreatureSubType.MINION)
                {
                    SoundMgr.Instance.playSound(MinionDeathSnd);
                }
                else if (type_.subType_ == CreatureSubType.LEADER)
                {
                    SoundMgr.Instance.playSound(LeaderDeathSnd);
                }
                else if (type_.subType_ == CreatureSubType.BOSS)
                {
                    SoundMgr.Instance.playSound(BossDeathSnd);
                }

                gfxObj_.stop();
                // The graphic is handed to the limbo manager to fade and then dropped, which is
                // why free checks it for null.
                man.sendFadableObj(gfxObj_, CREATURE_FADE_TIME);
                gfxObj_ = null;

                // Removed so the hit object cannot call back into this creature again.
                hitObj_.removeDeathListener(onDeath);

                lifebar_.setShieldbarRatio(0f);
                lifebar_.setLifebarRatio(0f);
                lifebar_.removeFromScene();

                state_ = CreatureState.DEAD;

                if (natural)
                {
                    int numSpawnlings = 0;
                    if (type_ == CreatureType.SWARM)
                    {
                        // Swarm creatures split into 4, 8 or 16 swarmlings depending on subtype.
                        numSpawnlings = 4;
                    }
                    else if (type_ == CreatureType.SWARM_LEADER)
                    {
                        numSpawnlings = 8;
                    }
                    else if (type_ == CreatureType.SWARM_BOSS)
                    {
                        numSpawnlings = 16;
                    }

                    if (numSpawnlings > 0)
                    {
                        SpawningMgr spawningMgr = GameMgr.Instance.getSpawningMgr();

                        // Each swarmling gets max HP / (2n): 80 max HP and 4 spawnlings give 10
                        // each.
                        float spawnHp = hitObj_.getMaxHp() / (numSpawnlings * 2);

                        Vector2 vec2 = new Vector2(type_.size_ * 2, 0);
                        // Integer division: spread is 20, 10 or 5 and startOffset is 90, 45 or 22
                        // (360 / 16 = 22) for 4, 8 or 16 spawnlings.
                        float spread = 80 / numSpawnlings;

                        float startOffset = 360 / numSpawnlings;


                        int goal = navPath_.getCurrentGoal();
                        for (int i = 0; i < numSpawnlings; i++)
                        {
                            float angle = spread + i * startOffset + RandomMgr.Instance.gen_.randFloatBetween(-spread, spread);
                            // Each push vector is the previous one rotated by the new angle,
                            // starting from two body sizes along x.
                            vec2 = Vector2Util.RotateCopy(vec2, angle);

                            // Swarmlings have no wave, cannot change and are pushed out without an
                            // obstacle check.
                            Creature newCreature = spawningMgr.createCreature(null, CreatureType.SWARMLING, spawnHp, 0f, false, pos_, goal);
                            newCreature.knockback(vec2, false);
                        }
                    }

                }

                // Minions rise only after a natural death, while leaders and bosses rise after
                // either kind; a minion removed by the base never rises.
                if (canZombiefy_ && (natural || type_.subType_ == CreatureSubType.LEADER || type_.subType_ == CreatureSubType.BOSS))
                {
                    // The zombie has half the max HP and half the base defence, appears after a
                    // delay of 10, and keeps the current goal.
                    float hp = hitObj_.getMaxHp() / 2f;
                    float def = hitObj_.getBaseDef() / 2f;
                    SpawningMgr spawningMgr = GameMgr.Instance.getSpawningMgr();
                    CreatureType type;
                    if (type_.subType_ == CreatureSubType.BOSS)
                    {
                        type = CreatureType.ZOMBIEFIED_BOSS;
                    }
                    else if (type_.subType_ == CreatureSubType.LEADER)
                    {
                        type = CreatureType.ZOMBIEFIED_LEADER;
                    }
                    else
                    {
                        type = CreatureType.ZOMBIEFIED;
                    }
                    int goal = navPath_.getCurrentGoal();
                    spawningMgr.createDelayedCreature(10f, pos_, type, hp, def, goal);
                }
            }

            // Outside the state guard; clearing the reference makes later calls and free skip the
            // wave.
            if (parentWave_ != null)
            {
                parentWave_.removeChildCreature(this);
                parentWave_ = null;
            }

            if (worthPoints_)
            {
                GameMgr.Instance.getGameStats().addKill(type_);
            }
        }

        private void onDeath()
        {
            // Each death callback ends up here with triggered set; energy drops at pos_, which
            // deathCleanup has just set to the hit object's position.
            onDeath(null, true);
        }

        private void onDeath(ITargetable hitObj)
        {
            onDeath(hitObj, true);
        }

        private void onDeath(ITargetable hitObj, bool triggered)
        {
            if (triggered)
            {
                deathCleanup(true);

                //drop energy
                if (worthPoints_)
                {
                    GameMap map = GameMgr.Instance.getGameMap();
                    map.createEnergy(pos_, type_.dropRate_);
                }

            }
        }

        /// <summary>
        /// Releases every owned object; the graphic may already belong to the limbo manager after
        /// death, so it is freed only if still held.
        /// </summary>
        public void free()
        {
            if (parentWave_ != null)
            {
                parentWave_.removeChildCreature(this);
                parentWave_ = null;
            }

            if (power_ != null)
            {
                power_.free();
                power_ = null;
            }

            zombifyIcon_.free();
            flyIcon_.free();
            immuneIcon_.free();

            hitObj_.free();
            shieldObj_.free();
            if (gfxObj_ != null)
            {
                gfxObj_.free();
            }

            navPath_.free();
            lifebar_.free();
        }
    }
}

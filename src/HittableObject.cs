/*
 * Models a damageable target with health, shield, defense, resistance, endurance and regeneration;
 * effective stats come from a StatObject registered with the stat manager. applyDmg applies
 * defense and resistance and passes the rest to applyTrueDmg, which drains shield before health.
 * At zero health it unregisters the stat object, fires onDeath effects, then calls death listeners
 * with true. Status effects live in one circular list per type behind a sentinel, and update ticks
 * and expires them. Objects also join intrusive rings via prev_ and next_; free calls listeners
 * with false, unlinks, and releases effects and the stat object.
 */
using System;
using System.Collections.Generic;

using Collision;
using Gfx;
using Util;

namespace Game {
    public class HittableObject
		: CollidableObject<HittableObject>,
		  IStat,
		  ITargetable,
    	  ITrackable,
          Util.IKillable<ITargetable>{
        private bool isDead_ = false;
		/// <summary>
		/// Intrusive ring links. The constructors point both at the object itself, so a lone object
		/// is a one-element ring.
		/// </summary>
		internal HittableObject prev_;
		internal HittableObject next_;

		/// <summary>
		/// Splices the object out and relinks it to itself, so removing it again leaves the list
		/// unchanged.
		/// </summary>
		internal void removeFromList() {
			prev_.next_ = next_;
			next_.prev_ = prev_;
			prev_ = this;
			next_ = this;
		}

		/// <summary>
		/// Inserts o between this object and its successor; o should be detached first, otherwise
		/// its old neighbours still point at it.
		/// </summary>
		internal void addAfter(HittableObject o) {
			o.next_ = next_;
			o.prev_ = this;
			next_.prev_ = o;
			next_ = o;
		}

		internal void addBefore(HittableObject o) {
			o.next_ = this;
			o.prev_ = prev_;
			prev_.next_ = o;
			prev_ = o;
		}

        private List<Action<ITargetable, bool>> deathListeners_ = new List<Action<ITargetable, bool>>();

		internal float maxHp_;
		internal float currHp_;
		internal float maxSp_;
		internal float currSp_;
		internal float hpRegen_;
        private float def_;
        private float res_;
		private bool immune_;
        private float endurance_;
		internal StatObject statObj_;
		/// <summary>
		/// One sentinel effect per StatEffectType, indexed by val_; a sentinel whose next_ is
		/// itself means no effect of that type is active.
		/// </summary>
		internal List<StatEffect> effects_ = ListUtil.Create<StatEffect>(StatEffectType.SIZE.val_);

        /// <summary>
        /// Each read builds a new object with a point shape at zero and no stat object.
        /// </summary>
        public static HittableObject DUMMY {
			get {
				HittableObject o = new HittableObject();
				return o;
			}
		}

        public HittableObject(Team team, CollisionShape shape, float hp)
			: this(team, shape, hp, 0f, 0f, 0f, 0f, 0f) {
		}

        public HittableObject(Team team, CollisionShape shape, float hp, float sp)
            : this(team, shape, hp, sp, 0f, 0f, 0f, 0f) {
        }

        public HittableObject(Team team, CollisionShape shape, float hp, float sp, float def)
            : this(team, shape, hp, sp, def, 0f, 0f, 0f) {
        }

        public HittableObject(Team team, CollisionShape shape, float hp, float sp, float def, float resistance)
            : this(team, shape, hp, sp, def, resistance, 0f, 0f) {
        }

        public HittableObject(Team team, CollisionShape shape, float hp, float sp, float def, float resistance, float endurance)
            : this(team, shape, hp, sp, def, resistance, endurance, 0f) {
        }
        
		/// <summary>
		/// Registers the stat object with the stat manager; current and maximum hp and sp start
		/// equal.
		/// </summary>
		public HittableObject(Team team, CollisionShape shape, float hp, float sp, float def, float resistance, float endurance, float hpRegen) 
			: base(shape) {
			next_ = this;
			prev_ = this;

			statObj_ = new StatObject(team, shape);
            GameMgr.Instance.getStatMgr().addStatObject(statObj_);
            currHp_ = hp;
			maxHp_ = hp;
			maxSp_ = sp;
			currSp_ = sp;
			hpRegen_ = hpRegen;
			def_ = def;
			res_ = resistance;
			endurance_ = endurance;
		}

		private HittableObject() 
			: base(CollisionPoint.ZERO) {
			next_ = this;
			prev_ = this;
		}

		// time-based update
		public void update(float elapsedTime) {
			// Regeneration goes through applyTrueDmg as negative damage, so it refills the shield
			// while any shield remains. For example, with regen 2/s over 0.5s and sp 3 of 10, sp
			// becomes 4 and hp is untouched. Hp is healed only when there is no shield.
			float regen = statObj_.getValue(StatType.HP_REGEN, hpRegen_);
			regen *= elapsedTime;			
			applyTrueDmg(-regen);

			// update status effects
			int n = effects_.Count;

			for(int i = 0; i < n; i++) {
				StatEffect cursor = effects_[i];
				StatEffect effect = cursor.next_;

				while(effect != cursor) {
					effect.duration_ -= elapsedTime;
					if(effect.onUpdate_ != null) {
						int numEffects = effect.onUpdate_.Count;
						for(int j = 0; j < numEffects; j++) {
							StatEffectHandler handler = effect.onUpdate_[j];
							handler.trigger(effect, this, elapsedTime);
						}
					}

					// Advancing before checking prev_ keeps the walk valid when the expired effect
					// is freed; onExpire fires before the free.
					effect = effect.next_;

					if(effect.prev_.duration_ <= 0) {
						if(effect.prev_.onExpire_ != null) {
							effect.prev_.onExpire_.trigger(effect.prev_, this);
						}
						effect.prev_.free();
					}
				}
			}
		}

		public bool isDead() {
			return isDead_;
		}

		public void forceDie() {
			// Dealing one more than hp plus sp guarantees both drain. With sp 10 and hp 50, the
			// damage is 61: the shield overflows by 51, hp ends at -1, and the object dies.
			applyTrueDmg(currHp_ + currSp_ + 1.0f);
		}

		// returns the current amount of hp left
		public float getHp() {
			return currHp_;
		}

		// returns the total amount of hp
		public float getMaxHp() {
			return maxHp_;
		}

		public float getHpRatio() {
			return currHp_ / maxHp_;
		}

		public float getSp() {
			return currSp_;
		}

		public float getMaxSp() {
			return maxSp_;
		}

		public float getSpRatio() {
			if(maxSp_ == 0f) {
				return 0f;
			}
			return currSp_ / maxSp_;
		}

		public bool isShielded() {
			return currSp_ != 0f;
		}

		public float getBaseDef() {
			return def_;
		}

		public void setBaseDef(float def) {
			def_ = def;
		}

		public float getCurrDef() {
			float def = statObj_.getValue(StatType.DEF, def_);
			return def;
		}

		public float getBaseRes() {
			return res_;
		}

		public void setBaseRes(float res) {
			res_ = res;
		}

		public float getCurrRes() {
			float res = statObj_.getValue(StatType.RES, res_);
			return res;
		}

		public float getBaseHpRegen() {
			return hpRegen_;
		}

		public float getEndurance() {
			return endurance_;
		}

		// heals for the percentage of max hp
		public void heal(float percentage) {
			currHp_ += percentage * maxHp_;
			if(currHp_ > maxHp_) {
				currHp_ = maxHp_;
			}
		}

		public void addShield(float qty) {
				// The shield is only raised, never lowered, and the maximum is then set to the
				// current value. With sp 5, qty 20 gives 20/20, while qty 3 gives 5/5.
				if(qty > currSp_) {
					currSp_ = qty;
				}
			maxSp_ = currSp_;
		}

		// Temporarily toggles immunity.
		public void setImmune(bool immune) {
			immune_ = immune;
			// Turning immunity on strips existing speed effects whose mod or mul is below the
			// defaults; turning it off restores nothing.
			if(immune_) {
				for(int i = 0; i < StatEffectType.SIZE.val_; i++) {
					StatEffectType type = CustomEnum<StatEffectType>.Typecast(i);
					if(type.statType_ == StatType.SPD) {
						StatEffect cursor = effects_[type.val_];
						StatEffect effect = cursor.next_;

						while(effect != cursor) {
							if((effect.effect_.mod_ < StatModifier.DEFAULT_MOD) ||
							   (effect.effect_.mul_ < StatModifier.DEFAULT_MUL)) {
								// Step forward before freeing the previous effect, so the walk
								// continues from a live node.
								effect = effect.next_;
								effect.prev_.free();
							} else {
								effect = effect.next_;
							}
						}
					} 
				}
			}
		}

		public bool getImmune() {
			return immune_;
		}

        public Team getTeam() {
            return statObj_.getTeam();
        }

        // apply a damage to the object (the object may resist damage)
        public void applyDmg(float dmg) {
            float def = statObj_.getValue(StatType.DEF, def_);
			float res = statObj_.getValue(StatType.RES, res_);

			// Defense is subtracted first, then the rest is scaled by 1 - res. For example, 50
			// damage with def 10 and res 0.25 gives 40 * 0.75 = 30. Resistance of 1 or more blocks
			// everything, and results of zero or less are dropped, so defense never heals.
			if(res >= 1.0f) {
				return; // negates all damage
			}

			res = 1.0f - res;

			dmg = (dmg - def) * res;

            if (dmg > 0f) {
                applyTrueDmg(dmg);
            }
        }

		/// <summary>
		/// Negative values heal. The shield absorbs damage first and any overflow reaches hp: sp 10
		/// with dmg 25 leaves sp at 0 and passes 15 to hp. Both values are capped at their
		/// maximums. Once hp is zero it is left alone, so death is handled only once.
		/// </summary>
		public void applyTrueDmg(float dmg) {
			if(currSp_ > 0f) {
				currSp_ -= dmg;
				if(currSp_ > maxSp_) {
					currSp_ = maxSp_;
				}
				if(currSp_ > 0f) {
					dmg = 0f;
				} else {
					dmg = -currSp_;
					currSp_ = 0f;
				}
			}
			if(currHp_ > 0f) {
				currHp_ -= dmg;
				if(currHp_ > maxHp_) {
					currHp_ = maxHp_;
				}
				if(currHp_ <= 0.000001f) {
					currHp_ = 0f;
					isDead_ = true;
					
					// NOTE: removing the stat object from the stats management system
					//       is a hack to not incur in performance losses, please
					//       consider the better alternative of ignoring all dead
					//       objects for the purpose of computing stat modifiers.
                    GameMgr.Instance.getStatMgr().removeStatObject(statObj_);

					// trigger any OnDeath effect
					int n = effects_.Count;
					for(int i = 0; i < n; i++) {
						StatEffect cursor = effects_[i];
						StatEffect effect = cursor;
						while(effect.next_ != cursor) {
							if(effect.next_.onDeath_ != null) {
								effect.next_.onDeath_.trigger(effect.next_, this);
							}
							effect = effect.next_;
						}
					}
					// Listeners are copied and the list is replaced before calling them. Each
					// fires once with true, and handlers may add or remove listeners without
					// disturbing this loop.
					List<Action<ITargetable, bool>> deathListeners = new List<Action<ITargetable, bool>>(deathListeners_);
					deathListeners_ = new List<Action<ITargetable, bool>>();

					n = deathListeners.Count;
					for(int i = 0; i < n; i++) {
						Action<ITargetable, bool> handler = deathListeners[i];
						handler(this, true);
					}
				}
			}		
		}

		/// <summary>
		/// While immune, speed effects that lower mod or mul below the defaults are rejected
		/// outright.
		/// </summary>
		public void addStatEffect(StatEffect effect) {
			if(immune_ && (effect.type_.statType_ == StatType.SPD) &&
			   ((effect.effect_.mod_ < StatModifier.DEFAULT_MOD) || (effect.effect_.mul_ < StatModifier.DEFAULT_MUL))) {
				return;
			}

			bool addToWaitList = false;
			StatEffect cursor = effects_[effect.type_.val_];

			// MAX keeps a single effect: a new one replaces the current one only if the current
			// remaining duration is shorter than the new duration after endurance. STACK always
			// adds. STACK_3 adds up to three, then replaces the shortest under the same
			// comparison. Any other rule adds nothing.
			if(effect.type_.combineRule_ == StatEffectCombineRule.MAX) {
				if(cursor.next_ == cursor) {
					addToWaitList = true;
				} else {
					if(cursor.next_.duration_ < effect.duration_*(1f - endurance_)) {
						addToWaitList = true;
						cursor.next_.free();
					}
				}
			} else if(effect.type_.combineRule_ == StatEffectCombineRule.STACK) {
				addToWaitList = true;
			} else if(effect.type_.combineRule_ == StatEffectCombineRule.STACK_3) {
				int numEffects = 0;
				StatEffect checker = cursor.next_;
				while(checker != cursor) {
					++numEffects;
					checker = checker.next_;
				}
				
				if(numEffects < 3) {
					addToWaitList = true;
				} else {
					StatEffect minEffect = cursor.next_;
					StatEffect effectiveMinEffect = cursor.next_.next_;
					while(effectiveMinEffect != cursor) {
						if(effectiveMinEffect.duration_ < minEffect.duration_) {
							minEffect = effectiveMinEffect;
						}
						effectiveMinEffect = effectiveMinEffect.next_;
					}
					
					if(minEffect.duration_ < effect.duration_*(1f - endurance_)) {
						addToWaitList = true;
						minEffect.free();
					}
				}
			}

			if(addToWaitList) {
				// A clone is stored, so the caller's effect is untouched. Endurance shortens the
				// clone: duration 4 with endurance 0.25 becomes 3.
				effect = effect.Clone() as StatEffect;
				effect.duration_ *= 1f - endurance_;

				cursor.addBefore(effect);
				effect.setTarget(this);
				// onUpdate handlers fire once right away with zero elapsed time.
				if(effect.onUpdate_ != null) {
					int n = effect.onUpdate_.Count;
					for(int i = 0; i < n; i++) {
						StatEffectHandler handler = effect.onUpdate_[i];
						handler.trigger(effect, this, 0f);
					}
				}
			}
		}

		public bool hasStatEffect(StatEffectType type) {
			StatEffect cursor = effects_[type.val_];
			return cursor != cursor.next_;
		}

		public bool hasStatEffects(uint typeEffects) {
			for(int i = 0; i < StatEffectType.SIZE.val_; i++) {
				StatEffectType type = CustomEnum<StatEffectType>.Typecast(i);
				// typeEffects is a bitmask of type flags; the method returns true if any flagged
				// type has an active effect.
				if((typeEffects & type.flag_) != 0) {
					StatEffect cursor = effects_[type.val_];
					if(cursor != cursor.next_) {
						return true;
					}
				}
			}
			return false;
		}

		public float getValue(StatType type) {
			return getValue(type, 1f);
		}

		public float getValue(StatType type, float baseValue) {
			float effectiveValue = statObj_.getValue(type, baseValue);
			return effectiveValue;
		}

		public StatSnapshot getSnapshot() {
			StatSnapshot snap = statObj_.getSnapshot();
			return snap;
		}

		public void addDeathListener(Action<ITargetable, bool> callback) {
			deathListeners_.Add(callback);
		}

		public void removeDeathListener(Action<ITargetable, bool> callback) {
			int idx = deathListeners_.IndexOf(callback);
			if(idx >= 0) {
				deathListeners_.RemoveAt(idx);
			}
		}

		public bool equals(ITrackable o) {
			return o == this;
		}

		/// <summary>
		/// Keeps the stat object's position in step with the collision shape.
		/// </summary>
		public override void move(UnityEngine.Vector2 dist) {
			base.move(dist);
			statObj_.move(dist);
		}

		public override void moveTo(UnityEngine.Vector2 pos) {
			base.moveTo(pos);
			statObj_.moveTo(pos);
		}

        public override void free() {
            // Listeners get false here, as opposed to the true passed on death, and the list is
            // cleared so each is called only once.
            List<Action<ITargetable, bool>> deathListeners = deathListeners_;
			deathListeners_ = new List<Action<ITargetable, bool>>();

			int n = deathListeners.Count;
			for(int i = 0; i < n; i++) {
				Action<ITargetable, bool> handler = deathListeners[i];
				handler(this, false);
			}
			removeFromList();
			base.free ();
			n = effects_.Count;
			for(int i =0 ; i < n; i++){
				StatEffect effect = effects_[i];
				// Frees the first effect after the sentinel until the ring is empty. This relies
				// on StatEffect.free unlinking the effect; otherwise the loop never ends.
				while(effect.next_ != effect) {
					effect.next_.free();
				}
			}
			statObj_.free();
		}
	}
}

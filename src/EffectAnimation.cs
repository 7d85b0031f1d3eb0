/*
 * Shows an effect graphic in the combat scene at a creature's position and moves it with the
 * creature on each update. update returns false once the graphic reports it has finished. A death
 * listener registered in the constructor drops the creature reference, after which the effect
 * stays at the last known position.
 */
using UnityEngine;
using Limbo;
using Scene;
using Gfx;
using Util;

namespace Game {
    public class EffectAnimation : IUpdatedObjectConditional, IFreeable {
        private Creature creatureRef_;
        private Vector2 creaturePos_;
        private GraphicSceneObject gfxObj_;
        public EffectAnimation(Creature creatureRef, Graphic effect) {
            creatureRef_ = creatureRef;
            // free removes this listener only while the reference is still held. After death the
            // reference is null and no removal is attempted.
            creatureRef_.hitObj_.addDeathListener(onCreatureDeath);
            
            creaturePos_.x = creatureRef_.pos_.x;
            creaturePos_.y = creatureRef_.pos_.y;
            gfxObj_ = new GraphicSceneObject(effect, SceneType.COMBAT, creaturePos_, ZGroup.PARTICLES, creaturePos_.y);
            gfxObj_.finish();
            SceneMgr.Instance.addSceneObject(gfxObj_);
        }

        public bool update(float elapsedTime) {
            if (creatureRef_ != null) {
                creaturePos_ = creatureRef_.pos_;
            } 
                
            gfxObj_.moveTo(creaturePos_);
            return !gfxObj_.isFinished();
        }
        
        public void onCreatureDeath(ITargetable hitObj, bool triggered) {
            if (triggered) {
                creaturePos_ = creatureRef_.pos_;
            }
            
            creatureRef_ = null;
        }
        
        public void free() {
            if (creatureRef_ != null) {
                creatureRef_.hitObj_.removeDeathListener(onCreatureDeath);
            }
            
            gfxObj_.free();
        }
    }
}

using System.Collections.Generic;
using Collision;
using Gfx;
using Math;
using Scene;
using UnityEngine;

// The tests read the particles the managers keep.
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Game.Tests")]

namespace Ragdoll {
   internal class RagdollParticle {
      internal Vector2 pos_;
      internal Vector2 vel_;
      /// <summary>Null once the particle has been dropped.</summary>
      internal GraphicSceneObject gfxObj_;
   }

   /// <summary>
   /// The debris of the menu and the levels: particles thrown out by deaths, slowed by friction,
   /// pushed by force pushes, pulled by magnets, kept off obstacles and inside the bounds of their
   /// scene. The graphic level decides how many are made and kept (the oldest go first).
   /// Forces are speeds in units per second; positions are in the scene's viewport space.
   /// </summary>
   public class RagdollMgr {
      public static readonly RagdollMgr Instance = new RagdollMgr();

      /// <summary>The most particles kept at level HIGH.</summary>
      private static readonly int MAX_PARTICLES = 1000;
      /// <summary>Share of its speed a particle loses per second.</summary>
      private static readonly float FRICTION = 3f;
      /// <summary>Below this speed a particle stops.</summary>
      private static readonly float REST_SPEED = 2f;
      /// <summary>Share of its speed a particle keeps when it bounces off an obstacle or the bounds.</summary>
      private static readonly float BOUNCE = 0.5f;
      private static readonly AABBox PARTICLE_BOX = new AABBox(2f, 2f, true);

      internal readonly List<RagdollParticle> particles_ = new List<RagdollParticle>();
      private readonly List<RagdollObstacle> obstacles_ = new List<RagdollObstacle>();
      private readonly List<RagdollMagnet> magnets_ = new List<RagdollMagnet>();
      private readonly RandomGenerator rand_ = new RandomGenerator(1u);
      private RagdollGraphicLevel level_ = RagdollGraphicLevel.MID;
      private AABBox bounds_ = AABBox.UNLIMITED;
      private SceneType sceneType_ = SceneType.COMBAT;

      private RagdollMgr() {}

      /// <summary>A new scene's debris area: the debris of the old one is dropped.</summary>
      public void setBounds(AABBox bounds, SceneType sceneType) {
         bounds_ = bounds;
         sceneType_ = sceneType;
         dropOldest(particles_.Count);
      }

      public bool insideBounds(Vector2 pos) {
         return bounds_.containsPosWithEdge(pos);
      }

      public bool collidesWithBounds(AABBox box) {
         return box.l_ <= bounds_.r_ && box.r_ >= bounds_.l_ && box.t_ <= bounds_.b_ && box.b_ >= bounds_.t_;
      }

      public RagdollGraphicLevel getGraphicLevel() {
         return level_;
      }

      public void setGraphicLevel(RagdollGraphicLevel level) {
         level_ = level;
         dropOldest(particles_.Count - maxParticles());
      }

      private int maxParticles() {
         return Mathf.FloorToInt(MAX_PARTICLES * level_.ratio_);
      }

      private void dropOldest(int count) {
         for(int i = 0; i < count; ++i) {
            particles_[i].gfxObj_.free();
            particles_[i].gfxObj_ = null;
         }
         if(count > 0) {
            particles_.RemoveRange(0, count);
         }
      }

      /// <summary>A burst of the type's particles at pos, flying off in random directions.</summary>
      public RagdollParticleObject createRagdollParticleObject(RagdollParticleType type, Vector2 pos) {
         RagdollParticleObject obj = new RagdollParticleObject();
         int count = Mathf.FloorToInt(type.count_.getValue(rand_.randFloat()) * level_.ratio_);
         VectorArt art = new VectorArt(PARTICLE_BOX, type.color_, 0f, type.color_);
         for(int i = 0; i < count; ++i) {
            RagdollParticle p = new RagdollParticle();
            p.pos_ = pos;
            p.vel_ = Vector2Util.RotateRadCopy(new Vector2(type.speed_.getValue(rand_.randFloat()), 0f), rand_.randFloatUpto(MathUtil.TWO_PI));
            p.gfxObj_ = new GraphicSceneObject(art, sceneType_, pos, ZGroup.DECALS);
            SceneMgr.Instance.addSceneObject(p.gfxObj_);
            particles_.Add(p);
            obj.particles_.Add(p);
         }
         art.free();
         dropOldest(particles_.Count - maxParticles());
         return obj;
      }

      public RagdollObstacle createRagdollObstacle(CollisionShape shape) {
         RagdollObstacle obstacle = new RagdollObstacle(shape.Clone());
         obstacles_.Add(obstacle);
         return obstacle;
      }

      public RagdollObstacle createRagdollObstacle(AABBox box) {
         return createRagdollObstacle(new CollisionPoly(box));
      }

      internal void removeObstacle(RagdollObstacle obstacle) {
         obstacles_.Remove(obstacle);
      }

      public RagdollMagnet createRagdollMagnet(Vector2 pos, float radius, float force) {
         RagdollMagnet magnet = new RagdollMagnet(pos, radius, force);
         magnets_.Add(magnet);
         return magnet;
      }

      internal void removeMagnet(RagdollMagnet magnet) {
         magnets_.Remove(magnet);
      }

      /// <summary>Throws the particles within radius of pos away from it, at force less the share of radius they are away.</summary>
      public void applyForcePush(Vector2 pos, float radius, float force) {
         push(pos, radius, force, 0f, 360f, null);
      }

      /// <summary>As the push from a point, only for the particles within coneAngle (degrees) around the orientation orient.</summary>
      public void applyForcePush(Vector2 pos, float radius, float force, float orient, float coneAngle) {
         push(pos, radius, force, orient, coneAngle, null);
      }

      /// <summary>Throws the particles inside the shape or within radius of its position away from it, at up to radius units per second.</summary>
      public void applyForcePush(CollisionPoly shape, float radius) {
         push(shape.getPosition(), radius, radius, 0f, 360f, shape);
      }

      private void push(Vector2 pos, float radius, float force, float orient, float coneAngle, CollisionShape shape) {
         foreach(RagdollParticle p in particles_) {
            Vector2 dir = p.pos_ - pos;
            float dist = dir.magnitude;
            bool inShape = shape != null && shape.containsPos(p.pos_);
            if(dist >= radius && !inShape) {
               continue;
            }
            dir = dist > 0f ? dir / dist : Vector2Util.RotateRadCopy(new Vector2(1f, 0f), rand_.randFloatUpto(MathUtil.TWO_PI));
            float angle = MathUtil.PositiveAngle(Vector2Util.GetOrientation(dir) - orient);
            if(Mathf.Min(angle, 360f - angle) > coneAngle * 0.5f) {
               continue;
            }
            p.vel_ += dir * (force * Mathf.Max(1f - dist / radius, inShape ? 1f : 0f));
         }
      }

      /// <summary>Moves the particles on by elapsedTime seconds and their graphics with them.</summary>
      public void updateGraphics(float elapsedTime) {
         foreach(RagdollParticle p in particles_) {
            foreach(RagdollMagnet m in magnets_) {
               Vector2 toMagnet = m.pos_ - p.pos_;
               float dist = toMagnet.magnitude;
               if(dist < m.radius_ && dist > 0f) {
                  p.vel_ += toMagnet * (m.force_ * elapsedTime / dist);
               }
            }
            p.vel_ *= Mathf.Max(0f, 1f - FRICTION * elapsedTime);
            if(p.vel_.sqrMagnitude < REST_SPEED * REST_SPEED) {
               p.vel_ = Vector2.zero;
            } else {
               moveParticle(p, p.pos_ + p.vel_ * elapsedTime);
            }
         }
      }

      private void moveParticle(RagdollParticle p, Vector2 next) {
         // Only a particle outside every obstacle is held off them, so one caught inside can get out.
         if(!insideObstacle(p.pos_) && insideObstacle(next)) {
            Vector2 slideX = new Vector2(next.x, p.pos_.y);
            Vector2 slideY = new Vector2(p.pos_.x, next.y);
            if(!insideObstacle(slideX)) {
               next = slideX;
               p.vel_.y = -p.vel_.y * BOUNCE;
            } else if(!insideObstacle(slideY)) {
               next = slideY;
               p.vel_.x = -p.vel_.x * BOUNCE;
            } else {
               next = p.pos_;
               p.vel_ = -p.vel_ * BOUNCE;
            }
         }
         if(next.x < bounds_.l_ || next.x > bounds_.r_) {
            p.vel_.x = -p.vel_.x * BOUNCE;
         }
         if(next.y < bounds_.t_ || next.y > bounds_.b_) {
            p.vel_.y = -p.vel_.y * BOUNCE;
         }
         bounds_.clampPos(ref next);
         p.pos_ = next;
         p.gfxObj_.moveTo(next);
      }

      private bool insideObstacle(Vector2 pos) {
         foreach(RagdollObstacle obstacle in obstacles_) {
            if(obstacle.shape_.containsPos(pos)) {
               return true;
            }
         }
         return false;
      }
   }
}

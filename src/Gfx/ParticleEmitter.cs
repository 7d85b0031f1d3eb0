using System.Collections.Generic;
using UnityEngine;

namespace Gfx {
   /// <summary>
   /// Where particles start and which way they go: each kind picks a point of its shape and a
   /// direction, at a speed from speed_ that changes by an acceleration from accel_ (per second).
   /// When turnsWithSystem_ is set, directions turn with the particle system's orientation.
   /// </summary>
   public abstract class ParticleEmitter {
      internal static readonly System.Random Rand = new System.Random(1);

      protected readonly bool turnsWithSystem_;
      protected readonly Vector2 center_;
      internal readonly Range speed_;
      internal readonly Range accel_;

      protected ParticleEmitter(bool turnsWithSystem, Vector2 center, Range speed, Range accel) {
         turnsWithSystem_ = turnsWithSystem;
         center_ = center;
         speed_ = speed;
         accel_ = accel;
      }

      /// <summary>A start point and unit direction for one particle of a system turned by orientation degrees.</summary>
      internal abstract void emit(float orientation, out Vector2 pos, out Vector2 dir);

      internal abstract ParticleEmitter copy();

      public virtual void free() {}

      internal static float RandBetween(Range range) {
         return range.getValue((float)Rand.NextDouble());
      }

      protected Vector2 turn(Vector2 dir, float orientation) {
         return turnsWithSystem_ ? Direction(Mathf.Atan2(dir.y, dir.x) / Mathf.Deg2Rad + orientation) : dir;
      }

      internal static Vector2 Direction(float degrees) {
         float rad = degrees * Mathf.Deg2Rad;
         return new Vector2(Mathf.Cos(rad), Mathf.Sin(rad));
      }

      /// <summary>A random point on the outline through points (closed), with the outward normal there.</summary>
      protected void emitOnOutline(List<Vector2> points, float orientation, out Vector2 pos, out Vector2 dir) {
         float length = 0f;
         for(int i = 0; i < points.Count; ++i) {
            length += (points[(i + 1) % points.Count] - points[i]).magnitude;
         }
         float at = (float)Rand.NextDouble() * length;
         Vector2 centroid = Vector2.zero;
         foreach(Vector2 p in points) {
            centroid += p / points.Count;
         }
         for(int i = 0; ; ++i) {
            Vector2 a = points[i % points.Count], b = points[(i + 1) % points.Count];
            float edge = (b - a).magnitude;
            if(at <= edge || i >= points.Count - 1) {
               Vector2 along = edge > 0f ? (b - a) / edge : Vector2.zero;
               pos = center_ + a + along * Mathf.Min(at, edge);
               dir = new Vector2(-along.y, along.x);
               if((pos - center_ - centroid).x * dir.x + (pos - center_ - centroid).y * dir.y < 0f) {
                  dir = -dir;
               }
               dir = turn(dir, orientation);
               return;
            }
            at -= edge;
         }
      }
   }

   /// <summary>Particles start on a circle and fly out from it, at angles (degrees) within angles_.</summary>
   public class ParticleEmitterCircle : ParticleEmitter {
      private readonly float radius_;
      private readonly Range angles_;

      public ParticleEmitterCircle(float radius, bool turnsWithSystem, Vector2 center, Range speed, Range accel, Range angles) : base(turnsWithSystem, center, speed, accel) {
         radius_ = radius;
         angles_ = angles;
      }

      internal override void emit(float orientation, out Vector2 pos, out Vector2 dir) {
         dir = turn(Direction(RandBetween(angles_)), orientation);
         pos = center_ + dir * radius_;
      }

      internal override ParticleEmitter copy() {
         return new ParticleEmitterCircle(radius_, turnsWithSystem_, center_, speed_, accel_, angles_);
      }
   }

   /// <summary>Particles start at one point and fly at angles (degrees) within angles_.</summary>
   public class ParticleEmitterPoint : ParticleEmitter {
      private readonly Range angles_;

      public ParticleEmitterPoint(bool turnsWithSystem, Vector2 center, Range speed, Range accel, Range angles) : base(turnsWithSystem, center, speed, accel) {
         angles_ = angles;
      }

      internal override void emit(float orientation, out Vector2 pos, out Vector2 dir) {
         dir = turn(Direction(RandBetween(angles_)), orientation);
         pos = center_;
      }

      internal override ParticleEmitter copy() {
         return new ParticleEmitterPoint(turnsWithSystem_, center_, speed_, accel_, angles_);
      }
   }

   /// <summary>Particles start along a line width long, turned by angle degrees, and fly along its normal (+y unturned).</summary>
   public class ParticleEmitterPlane : ParticleEmitter {
      private readonly float width_;
      private readonly int angle_;

      public ParticleEmitterPlane(float width, int angle, bool turnsWithSystem, Vector2 center, Range speed, Range accel) : base(turnsWithSystem, center, speed, accel) {
         width_ = width;
         angle_ = angle;
      }

      internal override void emit(float orientation, out Vector2 pos, out Vector2 dir) {
         Vector2 along = Direction(angle_);
         pos = center_ + along * (((float)Rand.NextDouble() - 0.5f) * width_);
         dir = turn(new Vector2(-along.y, along.x), orientation);
      }

      internal override ParticleEmitter copy() {
         return new ParticleEmitterPlane(width_, angle_, turnsWithSystem_, center_, speed_, accel_);
      }
   }

   /// <summary>Particles start on the edge of a width x height rectangle and fly outwards.</summary>
   public class ParticleEmitterOuterRectangle : ParticleEmitter {
      private readonly float width_;
      private readonly float height_;
      private readonly List<Vector2> corners_;

      public ParticleEmitterOuterRectangle(float width, float height, bool turnsWithSystem, Vector2 center, Range speed, Range accel) : base(turnsWithSystem, center, speed, accel) {
         width_ = width;
         height_ = height;
         float w = width * 0.5f, h = height * 0.5f;
         corners_ = new List<Vector2> { new Vector2(-w, -h), new Vector2(w, -h), new Vector2(w, h), new Vector2(-w, h) };
      }

      internal override void emit(float orientation, out Vector2 pos, out Vector2 dir) {
         emitOnOutline(corners_, orientation, out pos, out dir);
      }

      internal override ParticleEmitter copy() {
         return new ParticleEmitterOuterRectangle(width_, height_, turnsWithSystem_, center_, speed_, accel_);
      }
   }

   /// <summary>Particles start on the outline of a shape and fly outwards.</summary>
   public class ParticleEmitterOuterShape : ParticleEmitter {
      private readonly List<Vector2> points_;

      public ParticleEmitterOuterShape(List<Vector2> points, bool turnsWithSystem, Vector2 center, Range speed, Range accel) : base(turnsWithSystem, center, speed, accel) {
         points_ = new List<Vector2>(points);
      }

      internal override void emit(float orientation, out Vector2 pos, out Vector2 dir) {
         emitOnOutline(points_, orientation, out pos, out dir);
      }

      internal override ParticleEmitter copy() {
         return new ParticleEmitterOuterShape(points_, turnsWithSystem_, center_, speed_, accel_);
      }

      public override void free() {
         points_.Clear();
      }
   }
}

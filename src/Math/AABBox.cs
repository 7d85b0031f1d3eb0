using System.Globalization;
using UnityEngine;

namespace Math {
   /// <summary>
   /// Axis-aligned box in y-down coordinates: t_ (top) is the smaller y, b_ (bottom) the larger.
   /// A value type: copying a box and changing the copy leaves the original as it was.
   /// </summary>
   public struct AABBox {
      /// <summary>Inverted empty box: merging anything into it gives that thing.</summary>
      public static readonly AABBox UNCOLLIDABLE = new AABBox(float.MaxValue, -float.MaxValue, float.MaxValue, -float.MaxValue);
      /// <summary>Covers everything; half of float.MaxValue so that widths stay finite.</summary>
      public static readonly AABBox UNLIMITED = new AABBox(-float.MaxValue * 0.5f, float.MaxValue * 0.5f, -float.MaxValue * 0.5f, float.MaxValue * 0.5f);
      public static readonly AABBox ZERO = new AABBox();

      public float l_;
      public float r_;
      public float t_;
      public float b_;

      public AABBox(float l, float r, float t, float b) {
         l_ = l;
         r_ = r;
         t_ = t;
         b_ = b;
      }

      /// <summary>A width by height box, centred on the origin (or with its top left there).</summary>
      public AABBox(float width, float height, bool centered = true) {
         if(centered) {
            l_ = -width * 0.5f;
            t_ = -height * 0.5f;
         } else {
            l_ = 0f;
            t_ = 0f;
         }
         r_ = l_ + width;
         b_ = t_ + height;
      }

      /// <summary>The box around center reaching extents (half sizes) to each side.</summary>
      public AABBox(Vector2 center, Vector2 extents) : this(center.x - extents.x, center.x + extents.x, center.y - extents.y, center.y + extents.y) {}

      public AABBox(AABBox other) : this(other.l_, other.r_, other.t_, other.b_) {}

      public float width_ { get { return r_ - l_; } }
      public float height_ { get { return b_ - t_; } }
      public Vector2 center_ { get { return new Vector2((l_ + r_) * 0.5f, (t_ + b_) * 0.5f); } }
      public Vector2 topLeft_ { get { return new Vector2(l_, t_); } }
      public Vector2 topRight_ { get { return new Vector2(r_, t_); } }
      public Vector2 bottomLeft_ { get { return new Vector2(l_, b_); } }
      public Vector2 bottomRight_ { get { return new Vector2(r_, b_); } }

      public void reset(float l, float r, float t, float b) {
         l_ = l;
         r_ = r;
         t_ = t;
         b_ = b;
      }

      public void reset(Vector2 center, Vector2 extents) {
         this = new AABBox(center, extents);
      }

      public void move(Vector2 delta) {
         l_ += delta.x;
         r_ += delta.x;
         t_ += delta.y;
         b_ += delta.y;
      }

      /// <summary>Moves the box so that its centre is at pos.</summary>
      public void moveTo(Vector2 pos) {
         move(pos - center_);
      }

      /// <summary>Grows every side outwards by dist.</summary>
      public void dialate(float dist) {
         l_ -= dist;
         r_ += dist;
         t_ -= dist;
         b_ += dist;
      }

      /// <summary>Shrinks every side inwards by dist.</summary>
      public void erode(float dist) {
         dialate(-dist);
      }

      /// <summary>Scales width and height by factor about the centre.</summary>
      public void scale(float factor) {
         Vector2 center = center_;
         float halfWidth = width_ * 0.5f * factor;
         float halfHeight = height_ * 0.5f * factor;
         reset(center.x - halfWidth, center.x + halfWidth, center.y - halfHeight, center.y + halfHeight);
      }

      /// <summary>Grows the box to also cover other.</summary>
      public void merge(AABBox other) {
         l_ = Mathf.Min(l_, other.l_);
         r_ = Mathf.Max(r_, other.r_);
         t_ = Mathf.Min(t_, other.t_);
         b_ = Mathf.Max(b_, other.b_);
      }

      /// <summary>True when other lies wholly inside this box; touching edges count as inside.</summary>
      public bool contains(AABBox other) {
         return other.l_ >= l_ && other.r_ <= r_ && other.t_ >= t_ && other.b_ <= b_;
      }

      /// <summary>True when pos is strictly inside: a point on an edge is outside.</summary>
      public bool containsPos(Vector2 pos) {
         return pos.x > l_ && pos.x < r_ && pos.y > t_ && pos.y < b_;
      }

      /// <summary>True when pos is inside or on an edge.</summary>
      public bool containsPosWithEdge(Vector2 pos) {
         return pos.x >= l_ && pos.x <= r_ && pos.y >= t_ && pos.y <= b_;
      }

      /// <summary>Moves pos to the nearest point of the box (edges included).</summary>
      public void clampPos(ref Vector2 pos) {
         pos.x = Mathf.Clamp(pos.x, l_, r_);
         pos.y = Mathf.Clamp(pos.y, t_, b_);
      }

      /// <summary>"(l, r, t, b)", read back by FromString.</summary>
      public override string ToString() {
         CultureInfo inv = CultureInfo.InvariantCulture;
         return "(" + l_.ToString(inv) + ", " + r_.ToString(inv) + ", " + t_.ToString(inv) + ", " + b_.ToString(inv) + ")";
      }

      public static AABBox FromString(string str) {
         string[] parts = str.Trim().Trim('(', ')').Split(',');
         CultureInfo inv = CultureInfo.InvariantCulture;
         return new AABBox(float.Parse(parts[0], inv), float.Parse(parts[1], inv), float.Parse(parts[2], inv), float.Parse(parts[3], inv));
      }
   }
}

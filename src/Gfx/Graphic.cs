using System.Collections.Generic;
using Math;
using UnityEngine;

namespace Gfx {
   /// <summary>
   /// Something that can be drawn: a single thing (art, text, shape, particles) or a group of
   /// graphics (each a copy of the one given). It is moved, scaled, turned, tinted and faded
   /// as a whole. Its GameObject (inactive until a scene object shows it) holds its parts' GameObjects.
   /// A graphic with an animation time loops over it until finished.
   /// </summary>
   public class Graphic : Util.IFreeable {
      /// <summary>An empty graphic: draws nothing.</summary>
      public static readonly Graphic DEFAULT_GFX = new Graphic();

      private List<Graphic> parts_;
      private GameObject gameObj_;
      protected Vector2 pos_;
      protected float scale_ = 1f;
      protected float orientation_;
      protected Color color_ = Color.white;
      protected float alpha_ = 1f;
      private AABBox contentBounds_;
      private float animTime_;
      private float time_;
      private bool finishing_;

      public Graphic() {
         parts_ = new List<Graphic>();
         setGameObject(new GameObject("Graphic"));
      }

      public Graphic(Graphic a, Graphic b) : this(new Graphic[] { a, b }) {}

      public Graphic(Graphic a, Graphic b, Graphic c) : this(new Graphic[] { a, b, c }) {}

      public Graphic(Graphic a, Graphic b, Graphic c, Graphic d) : this(new Graphic[] { a, b, c, d }) {}

      public Graphic(List<Graphic> parts) : this(parts.ToArray()) {}

      public Graphic(Graphic[] parts) : this() {
         foreach(Graphic part in parts) {
            addGraphic(part);
         }
      }

      /// <summary>A single drawn thing (not a group), drawn by gameObj.</summary>
      protected Graphic(GameObject gameObj) {
         setGameObject(gameObj);
      }

      /// <summary>A copy of o: copies of its parts, or of its GameObject.</summary>
      public Graphic(Graphic o) {
         pos_ = o.pos_;
         scale_ = o.scale_;
         orientation_ = o.orientation_;
         color_ = o.color_;
         alpha_ = o.alpha_;
         contentBounds_ = o.getContentBounds();
         animTime_ = o.animTime_;
         time_ = o.time_;
         finishing_ = o.finishing_;
         if(o.parts_ != null) {
            parts_ = new List<Graphic>();
            setGameObject(new GameObject(o.gameObj_.name));
            foreach(Graphic part in o.parts_) {
               addPart((Graphic)part.Clone());
            }
         } else if(o.gameObj_ != null) {
            setGameObject(UnityEngine.Object.Instantiate(o.gameObj_));
         }
      }

      public virtual object Clone() {
         return new Graphic(this);
      }

      public virtual void free() {
         if(parts_ != null) {
            foreach(Graphic part in parts_) {
               part.free();
            }
            parts_.Clear();
         }
         if(gameObj_ != null) {
            UnityEngine.Object.Destroy(gameObj_);
            gameObj_ = null;
         }
      }

      /// <summary>Adds a copy of graphic as a part.</summary>
      public void addGraphic(Graphic graphic) {
         addPart((Graphic)graphic.Clone());
      }

      private void addPart(Graphic part) {
         parts_.Add(part);
         if(part.gameObj_ != null) {
            part.gameObj_.SetActive(true);
            part.gameObj_.transform.parent = gameObj_.transform;
         }
      }

      public GameObject getGameObject() {
         return gameObj_;
      }

      /// <summary>The GameObject that draws this graphic; it stays inactive until shown.</summary>
      public void setGameObject(GameObject gameObj) {
         gameObj_ = gameObj;
         gameObj_.SetActive(false);
      }

      /// <summary>The bounds of what is drawn, without position, scale or turn.</summary>
      protected virtual AABBox getContentBounds() {
         if(parts_ == null) {
            return contentBounds_;
         }
         AABBox result = AABBox.UNCOLLIDABLE;
         foreach(Graphic part in parts_) {
            result.merge(part.getBounds());
         }
         return parts_.Count == 0 ? new AABBox() : result;
      }

      protected void setContentBounds(AABBox bounds) {
         contentBounds_ = bounds;
      }

      /// <summary>The bounds where it is drawn: content scaled and moved to its position.</summary>
      public AABBox getBounds() {
         AABBox b = getContentBounds();
         return new AABBox(pos_.x + b.l_ * scale_, pos_.x + b.r_ * scale_, pos_.y + b.t_ * scale_, pos_.y + b.b_ * scale_);
      }

      public float width_ { get { return getBounds().width_; } }

      public float height_ { get { return getBounds().height_; } }

      public void move(Vector2 dist) {
         pos_ += dist;
      }

      public void moveTo(Vector2 pos) {
         pos_ = pos;
      }

      public float getScale() {
         return scale_;
      }

      public void setScale(float scale) {
         scale_ = scale;
      }

      public float getOrientation() {
         return orientation_;
      }

      /// <summary>The turn in degrees.</summary>
      public void setOrientation(float orientation) {
         orientation_ = orientation;
      }

      public void setColor(Color color) {
         color_ = color;
      }

      public void setAlpha(float alpha) {
         alpha_ = Mathf.Clamp01(alpha);
      }

      /// <summary>Advances animations by elapsedTime.</summary>
      public void update(float elapsedTime) {
         time_ += elapsedTime;
         if(!finishing_ && animTime_ > 0f) {
            time_ %= animTime_;
         }
         doUpdate(elapsedTime);
         if(parts_ != null) {
            foreach(Graphic part in parts_) {
               part.update(elapsedTime);
            }
         }
      }

      /// <summary>What a kind of graphic does as time passes (the frame step of its animation).</summary>
      protected virtual void doUpdate(float elapsedTime) {}

      /// <summary>Back to the animation's start.</summary>
      public void restart() {
         time_ = 0f;
         finishing_ = false;
         if(parts_ != null) {
            foreach(Graphic part in parts_) {
               part.restart();
            }
         }
      }

      /// <summary>Plays the current loop to its end and stops there.</summary>
      public void finish() {
         finishing_ = true;
         if(parts_ != null) {
            foreach(Graphic part in parts_) {
               part.finish();
            }
         }
      }

      public virtual bool isFinished() {
         if(parts_ != null) {
            foreach(Graphic part in parts_) {
               if(!part.isFinished()) {
                  return false;
               }
            }
         }
         return finishing_ && time_ >= animTime_;
      }

      /// <summary>Puts the GameObject and its parts' in step: position, scale, colour times tint, alpha times fade.</summary>
      internal void syncGameObject(Color tint, float alpha) {
         Color c = new Color(color_.r * tint.r, color_.g * tint.g, color_.b * tint.b, color_.a * tint.a * alpha_ * alpha);
         if(gameObj_ != null) {
            gameObj_.transform.localPosition = new Vector3(pos_.x, pos_.y, 0f);
            gameObj_.transform.localScale = new Vector3(scale_, scale_, 1f);
            applyColor(c);
         }
         if(parts_ != null) {
            foreach(Graphic part in parts_) {
               part.syncGameObject(c, 1f);
            }
         }
      }

      /// <summary>Gives the GameObject's text or renderer its colour.</summary>
      private void applyColor(Color color) {
         if(parts_ != null) {
            return;
         }
         foreach(TextMesh text in gameObj_.GetComponentsInChildren<TextMesh>(true)) {
            text.color = color;
         }
         Renderer renderer = gameObj_.GetComponent<Renderer>();
         if(renderer != null) {
            renderer.material.color = color;
         }
      }
   }
}

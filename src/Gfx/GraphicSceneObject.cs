using Scene;
using UnityEngine;

namespace Gfx {
   /// <summary>
   /// A copy of a graphic placed in a scene: position, scale, turn, colour tint, alpha, and animation
   /// play state. It belongs to the graphic group current when it is made, whose updates animate it.
   /// </summary>
   public class GraphicSceneObject : SceneObject, Limbo.IFadableObject, Limbo.IFinishableObject {
      private Graphic graphic_;
      private readonly GameObject root_;
      private Vector2 pos_;
      private float scale_ = 1f;
      private float orientation_;
      private Color color_ = Color.white;
      private float alpha_ = 1f;
      private bool stopped_;
      private float timeRatio_ = 1f;
      private readonly GraphicGroup group_;

      public GraphicSceneObject(Graphic graphic, SceneType sceneType) : this(graphic, sceneType, Vector2.zero, ZGroup.DEFAULT, 0f) {}

      public GraphicSceneObject(Graphic graphic, SceneType sceneType, Vector2 pos) : this(graphic, sceneType, pos, ZGroup.DEFAULT, 0f) {}

      public GraphicSceneObject(Graphic graphic, SceneType sceneType, ZGroup zGroup) : this(graphic, sceneType, Vector2.zero, zGroup, 0f) {}

      public GraphicSceneObject(Graphic graphic, SceneType sceneType, ZGroup zGroup, float zIndex) : this(graphic, sceneType, Vector2.zero, zGroup, zIndex) {}

      public GraphicSceneObject(Graphic graphic, SceneType sceneType, Vector2 pos, ZGroup zGroup) : this(graphic, sceneType, pos, zGroup, 0f) {}

      public GraphicSceneObject(Graphic graphic, SceneType sceneType, Vector2 pos, ZGroup zGroup, float zIndex) : base(sceneType, zGroup, zIndex) {
         pos_ = pos;
         root_ = new GameObject("GraphicSceneObject");
         setGameObjRef(root_);
         setGraphic(graphic);
         group_ = GraphicMgr.Instance.register(this);
      }

      /// <summary>A copy (with a copy of the graphic), not yet in the scene.</summary>
      public GraphicSceneObject(GraphicSceneObject o) : this(o.graphic_, o.getSceneType(), o.pos_, o.getZGroup(), o.zIndex_) {
         scale_ = o.scale_;
         orientation_ = o.orientation_;
         color_ = o.color_;
         alpha_ = o.alpha_;
         stopped_ = o.stopped_;
         timeRatio_ = o.timeRatio_;
         setVisible(o.getVisible());
      }

      public override object Clone() {
         return new GraphicSceneObject(this);
      }

      public override void free() {
         GraphicMgr.Instance.unregister(this, group_);
         graphic_.free();
         base.free();
      }

      /// <summary>Shows a copy of graphic from now on.</summary>
      public void setGraphic(Graphic graphic) {
         if(graphic_ != null) {
            graphic_.free();
         }
         graphic_ = (Graphic)graphic.Clone();
         GameObject obj = graphic_.getGameObject();
         if(obj != null) {
            obj.transform.parent = root_.transform;
            obj.SetActive(true);
         }
      }

      protected Graphic getGraphic() {
         return graphic_;
      }

      public float width_ { get { return graphic_.width_ * scale_; } }

      public float height_ { get { return graphic_.height_ * scale_; } }

      public Vector2 getPosition() {
         return pos_;
      }

      public void move(Vector2 dist) {
         pos_ += dist;
      }

      public void moveTo(Vector2 pos) {
         pos_ = pos;
      }

      public void setScale(float scale) {
         scale_ = scale;
      }

      public float getOrientation() {
         return orientation_;
      }

      /// <summary>The turn in degrees; the graphic (a particle system's emission among others) turns with it.</summary>
      public void setOrientation(float orientation) {
         orientation_ = orientation;
         graphic_.setOrientation(orientation);
      }

      public void setColor(Color color) {
         color_ = color;
      }

      public float getAlpha() {
         return alpha_;
      }

      public void setAlpha(float alpha) {
         alpha_ = Mathf.Clamp01(alpha);
      }

      /// <summary>Stops the animation where it is.</summary>
      public void stop() {
         stopped_ = true;
      }

      public void resume() {
         stopped_ = false;
      }

      /// <summary>Back to the animation's start (playing or stopped as it was).</summary>
      public void restart() {
         graphic_.restart();
      }

      /// <summary>Lets the animation play to the end of its current loop.</summary>
      public void finish() {
         graphic_.finish();
      }

      public bool isFinished() {
         return graphic_.isFinished();
      }

      /// <summary>Animation speed: 0.5 plays it at half speed.</summary>
      public void setTimeRatio(float ratio) {
         timeRatio_ = ratio;
      }

      internal void updateAnimation(float elapsedTime) {
         if(!stopped_) {
            graphic_.update(elapsedTime * timeRatio_);
         }
      }

      public override void render(int offsetX, int offsetY) {
         root_.transform.localPosition = new Vector3(pos_.x, pos_.y, 0f);
         root_.transform.localScale = new Vector3(scale_, scale_, 1f);
         graphic_.syncGameObject(color_, alpha_);
      }
   }
}

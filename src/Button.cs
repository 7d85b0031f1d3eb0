/*
 * Builds a clickable UI button from a text label, from one graphic drawn over a generated border
 * and fill, or from four caller-supplied state graphics. Each build registers four
 * GraphicSceneObjects (default, hover, pressed, disabled) with SceneMgr and one InteractiveObject
 * with InputMgr. The interactive object's callbacks swap which state object is visible and, on
 * click, run the stored action, all gated by active_. setActive and setVisible keep at most one
 * state object shown, and hiding also removes the interactive object from InputMgr. Moves, z
 * changes and alpha go to all four state objects together, and free releases them and unregisters
 * input.
 */
using Collision;
using Gfx;
using Input;
using Loading;
using Math;
using Scene;
using System;
using UnityEngine;
using Util;
using GameUtil;

namespace Game {
   public class Button : IFreeable {
      /// <summary>
      /// Scratch polygon shared by every Button. The box-based paths reset it from the box just
      /// before handing it on, so no earlier contents carry into a new button's shape.
      /// </summary>
      private static readonly CollisionPoly BtnShape = new CollisionPoly(Vector2Util.ZERO, Vector2Util.ZERO);

      /// <summary>
      /// Background fills for the default and disabled states derive from SHIELD_GREEN. The
      /// disabled fill is also premultiplied at 0.35 and paired with a near-black border, while
      /// hover and pressed share HOVER_COLOR.
      /// </summary>
      public static readonly Color BG_COLOR = Base.SHIELD_GREEN.DarkenedCopy(0.95f);
      public static readonly Color BG_COLOR_DISABLED = Base.SHIELD_GREEN.DarkenedCopy(0.75f).CreatePreMultipliedColor(0.35f);
      public static readonly Color BORDER_COLOR = Base.SHIELD_GREEN;
      public static readonly Color BORDER_COLOR_DISABLED = ColorUtil.BLACK.LightenedCopy(0.1f);
      public static readonly float BORDER_LINE_WIDTH = 1f;
      public static readonly Color HOVER_COLOR = Base.SHIELD_GREEN.CreatePreMultipliedColor(0.15f);

      public static readonly int DEFAULT_TXT_FONT_SIZE = 12;
      public static readonly Color DEFAULT_TXT_COLOR = Base.SHIELD_GREEN;

      /// <summary>
      /// Sizes the box around the text with 2 pixels of padding on each side horizontally, and the
      /// height rounded up after adding 1. For a label 40 wide and 11.5 tall, halfWidth is 22 and
      /// halfHeight is ceil(12.5) * 0.5 = 6.5, giving a 44 by 13 box centered on pos.
      /// </summary>
      public Button(Vector2 pos, string text, SceneType sceneType, ZGroup zGroup, int zIndex, uint inputGroups, Action onClick) {
         Text txt = new Text(text, FontMgr.RECKENER, DEFAULT_TXT_FONT_SIZE, DEFAULT_TXT_COLOR, TextAlignment.Center);
         // The one-unit Y shift is applied before construct clones the text, so every state
         // graphic carries the shifted label.
         txt.move(Vector2Util.UNIT_Y);
         float halfWidth = (txt.width_ + 4) * 0.5f;
         float halfHeight = Mathf.Ceil(txt.height_ + 1) * 0.5f;
      
         AABBox dims = new AABBox(pos.x - halfWidth, pos.x + halfWidth, pos.y - halfHeight, pos.y + halfHeight);
      
         construct(dims, txt, sceneType, zGroup, zIndex, inputGroups, onClick);
         // construct works on its own clone of the content, so the temporary text can be freed
         // right after.
         txt.free();
      }

      public Button(CollisionShape shape, Graphic content, SceneType sceneType, ZGroup zGroup, int zIndex, uint inputGroups, Action onClick) {
         construct(shape, content, true, sceneType, zGroup, zIndex, inputGroups, onClick);
      }

      public Button(CollisionShape shape, Graphic content, bool showBg, SceneType sceneType, ZGroup zGroup, int zIndex, uint inputGroups, Action onClick) {
         construct(shape, content, showBg, sceneType, zGroup, zIndex, inputGroups, onClick);
      }

      /// <summary>
      /// The box is exactly the graphic's size, centered on pos. This overload never frees content,
      /// since construct works on a clone of it.
      /// </summary>
      public Button(Vector2 pos, Graphic content, SceneType sceneType, ZGroup zGroup, int zIndex, uint inputGroups, Action onClick) {
         float halfWidth = content.width_ * 0.5f;
         float halfHeight = content.height_ * 0.5f;
         
         AABBox dims = new AABBox(pos.x - halfWidth, pos.x + halfWidth, pos.y - halfHeight, pos.y + halfHeight);
         
         construct(dims, content, sceneType, zGroup, zIndex, inputGroups, onClick);
      }
      
      /// <summary>
      /// Delegates with showBg true, so a border and fill are drawn behind the content.
      /// </summary>
      public Button(AABBox dims, Graphic content, SceneType sceneType, ZGroup zGroup, int zIndex, uint inputGroups, Action onClick) : this(dims, content, true, sceneType, zGroup, zIndex, inputGroups, onClick) {}

      public Button(AABBox dims, Graphic content, bool showBg, SceneType sceneType, ZGroup zGroup, int zIndex, uint inputGroups, Action onClick) {
         construct(dims, content, showBg, sceneType, zGroup, zIndex, inputGroups, onClick);
      }

      /// <summary>
      /// Same as the text-and-position overload, but uses the given box as is, with no padding
      /// around the text.
      /// </summary>
      public Button(AABBox dims, string text, SceneType sceneType, ZGroup zGroup, int zIndex, uint inputGroups, Action onClick) {
         Graphic content = new Text(text, FontMgr.RECKENER, DEFAULT_TXT_FONT_SIZE, DEFAULT_TXT_COLOR, TextAlignment.Center);
         content.move(Vector2Util.UNIT_Y);
         construct(dims, content, sceneType, zGroup, zIndex, inputGroups, onClick);
         content.free();
      }

      /// <summary>
      /// Uses four caller-supplied graphics with no generated background, and only default_ starts
      /// visible. The graphics are placed at pos while the hit box is floored to whole pixels, and
      /// btnWidth_ / btnHeight_ keep the given sizes unrounded.
      /// </summary>
      public Button(Vector2 pos, int width, int height, Graphic defaultGfx, Graphic hoverGfx, Graphic pressedGfx, Graphic disabledGfx, SceneType sceneType, ZGroup zGroup, int zIndex, uint inputGroups, Action onClick) {
         btnPos_.x = pos.x;
         btnPos_.y = pos.y;

         default_ = new GraphicSceneObject(defaultGfx, sceneType, pos, zGroup, zIndex);
         hover_ = new GraphicSceneObject(hoverGfx, sceneType, pos, zGroup, zIndex);
         pressed_ = new GraphicSceneObject(pressedGfx, sceneType, pos, zGroup, zIndex);
         disabled_ = new GraphicSceneObject(disabledGfx, sceneType, pos, zGroup, zIndex);
         SceneMgr.Instance.addSceneObject(default_);
         SceneMgr.Instance.addSceneObject(hover_);
         SceneMgr.Instance.addSceneObject(pressed_);
         SceneMgr.Instance.addSceneObject(disabled_);
         hover_.setVisible(false);
         pressed_.setVisible(false);
         disabled_.setVisible(false);
         visible_ = true;
         
         onClick_ = onClick;
         btnWidth_ = width;
         btnHeight_ = height;

         // we need to floor the position since drawing on half pixels causes problems
         float l = pos.x - btnWidth_ * 0.5f;
         float t = pos.y - btnHeight_ * 0.5f;
         // For pos (100.5, 50), width 31 and height 20: l = floor(85) = 85 and t = floor(40) = 40,
         // giving bounds 85..116 by 40..60.
         t = Mathf.Floor(t);
         l = Mathf.Floor(l);
         btnBounds_ = new AABBox(l, l + btnWidth_, t, t + btnHeight_);

         // The hit shape is reset to the same floored box as btnBounds_, so the input area and the
         // reported bounds agree.
         BtnShape.reset(l, l + btnWidth_, t, t + btnHeight_);
         // Only the four handlers below fill the callback slots, with onBtnOut and onBtnDown
         // repeated in the later ones, so all input passes through their active_ checks.
         interactiveObj_ = new InteractiveObject(BtnShape, sceneType, zGroup, zIndex, inputGroups, false,
            onBtnClick, onBtnHover, onBtnOut, onBtnDown, onBtnOut, onBtnDown, onBtnOut);
         InputMgr.Instance.addInteractiveObject(interactiveObj_);
      }

      // doesn't have to be constructed with a shape that is centered on 0,0
      public Button(CollisionShape shape, Graphic defaultGfx, Graphic hoverGfx, Graphic pressedGfx, Graphic disabledGfx, SceneType sceneType, ZGroup zGroup, int zIndex, uint inputGroups, Action onClick) {
         // Graphics are placed at the shape's own position, and the shape goes to the interactive
         // object without being moved.
         btnPos_ = shape.getPosition();
         default_ = new GraphicSceneObject(defaultGfx, sceneType, btnPos_, zGroup, zIndex);
         hover_ = new GraphicSceneObject(hoverGfx, sceneType, btnPos_, zGroup, zIndex);
         pressed_ = new GraphicSceneObject(pressedGfx, sceneType, btnPos_, zGroup, zIndex);
         disabled_ = new GraphicSceneObject(disabledGfx, sceneType, btnPos_, zGroup, zIndex);
         SceneMgr.Instance.addSceneObject(default_);
         SceneMgr.Instance.addSceneObject(hover_);
         SceneMgr.Instance.addSceneObject(pressed_);
         SceneMgr.Instance.addSceneObject(disabled_);
         hover_.setVisible(false);
         pressed_.setVisible(false);
         disabled_.setVisible(false);
         visible_ = true;

         onClick_ = onClick;
         btnBounds_ = shape.getBounds();

         // the width / height is always rounded down due to input issues when you build a button on half integer sizes
         // (mouse is always Floored and mouse vs btn would always report the percieved btn was 1 pixel off in the left / top)
         btnWidth_ = Mathf.FloorToInt(btnBounds_.width_ / 2.0f) * 2;
         btnHeight_ = Mathf.FloorToInt(btnBounds_.height_ / 2.0f) * 2;

         interactiveObj_ = new InteractiveObject(shape, sceneType, zGroup, zIndex, inputGroups, false,
            onBtnClick, onBtnHover, onBtnOut, onBtnDown, onBtnOut, onBtnDown, onBtnOut);
         InputMgr.Instance.addInteractiveObject(interactiveObj_);
      }

      private void construct(AABBox dims, Graphic content, SceneType sceneType, ZGroup zGroup, int zIndex, uint inputGroups, Action onClick) {
         construct(dims, content, true, sceneType, zGroup, zIndex, inputGroups, onClick);
      }

      /// <summary>
      /// Box-based paths funnel through the shared BtnShape, which is reset to the box's edges in
      /// l, r, t, b order before the shape-based construct runs.
      /// </summary>
      private void construct(AABBox dims, Graphic content, bool showBg, SceneType sceneType, ZGroup zGroup, int zIndex, uint inputGroups, Action onClick) {
         BtnShape.reset(dims.l_, dims.r_, dims.t_, dims.b_);
         construct(BtnShape, content, showBg, sceneType, zGroup, zIndex, inputGroups, onClick);
      }

      /// <summary>
      /// Builds the four state graphics around a clone of content, so the caller's graphic is not
      /// freed here. The shape sits at the origin while DrawUtil.toGraphic renders it, so the
      /// border and fill are local to the shape. It is moved back to btnPos_ before bounds and
      /// input are taken from it, so those stay in world space.
      /// </summary>
      private void construct(CollisionShape shape, Graphic content, bool showBg, SceneType sceneType, ZGroup zGroup, int zIndex, uint inputGroups, Action onClick) {
         Graphic guiContent = (content.Clone() as Graphic);
         btnPos_ = shape.getPosition();
         shape.moveTo(Vector2Util.ZERO);

         // Each state layers a generated border and fill under the shared content. The pieces are
         // freed once combined, and the combined graphics once wrapped in scene objects. Hover and
         // pressed use the same colors, so they look alike here.
         if (showBg) {
            Graphic borderBgContent = DrawUtil.toGraphic(shape, BORDER_COLOR, BORDER_LINE_WIDTH, BG_COLOR);
            Graphic hoverContent = DrawUtil.toGraphic(shape, BORDER_COLOR, BORDER_LINE_WIDTH, HOVER_COLOR);
            Graphic pressedContent = DrawUtil.toGraphic(shape, BORDER_COLOR, BORDER_LINE_WIDTH, HOVER_COLOR);
            Graphic disabledContent = DrawUtil.toGraphic(shape, BORDER_COLOR_DISABLED, BORDER_LINE_WIDTH, BG_COLOR_DISABLED);

            Graphic defaultCombined = new Graphic(borderBgContent, guiContent);
            Graphic hoverCombined = new Graphic(hoverContent, guiContent);
            Graphic pressedCombined = new Graphic(pressedContent, guiContent);
            Graphic disabledCombined = new Graphic(disabledContent, guiContent);
            borderBgContent.free();
            hoverContent.free();
            pressedContent.free();
            disabledContent.free();

            default_ = new GraphicSceneObject(defaultCombined, sceneType, btnPos_, zGroup, zIndex);
            hover_ = new GraphicSceneObject(hoverCombined, sceneType, btnPos_, zGroup, zIndex);
            pressed_ = new GraphicSceneObject(pressedCombined, sceneType, btnPos_, zGroup, zIndex);
            disabled_ = new GraphicSceneObject(disabledCombined, sceneType, btnPos_, zGroup, zIndex);

            defaultCombined.free();
            hoverCombined.free();
            pressedCombined.free();
            disabledCombined.free();
         }
         else {
            // Without a background all four states show the same content, so state changes are not
            // visible.
            default_ = new GraphicSceneObject(guiContent, sceneType, btnPos_, zGroup, zIndex);
            hover_ = new GraphicSceneObject(guiContent, sceneType, btnPos_, zGroup, zIndex);
            pressed_ = new GraphicSceneObject(guiContent, sceneType, btnPos_, zGroup, zIndex);
            disabled_ = new GraphicSceneObject(guiContent, sceneType, btnPos_, zGroup, zIndex);
         }

         shape.moveTo(btnPos_);

         SceneMgr.Instance.addSceneObject(default_);
         SceneMgr.Instance.addSceneObject(hover_);
         SceneMgr.Instance.addSceneObject(pressed_);
         SceneMgr.Instance.addSceneObject(disabled_);
         hover_.setVisible(false);
         pressed_.setVisible(false);
         disabled_.setVisible(false);
         visible_ = true;

         onClick_ = onClick;
         // Read only after the shape is back at btnPos_, so the bounds are in world space.
         btnBounds_ = shape.getBounds();

         // the width / height is always rounded down due to input issues when you build a button on half integer sizes
         // (mouse is always Floored and mouse vs btn would always report the percieved btn was 1 pixel off in the left / top)
         btnWidth_ = Mathf.FloorToInt(btnBounds_.width_ / 2.0f) * 2;
         btnHeight_ = Mathf.FloorToInt(btnBounds_.height_ / 2.0f) * 2;

         interactiveObj_ = new InteractiveObject(shape, sceneType, zGroup, zIndex, inputGroups, false,
            onBtnClick, onBtnHover, onBtnOut, onBtnDown, onBtnOut, onBtnDown, onBtnOut);
         InputMgr.Instance.addInteractiveObject(interactiveObj_);
         // The clone is freed only after all four scene objects have been built from it.
         guiContent.free();
      }

      /// <summary>
      /// A click restores the default look before running the callback, and a null callback is
      /// skipped. While inactive, nothing changes and the callback is not run.
      /// </summary>
      private void onBtnClick() {
         if (active_) {
            default_.setVisible(true);
            hover_.setVisible(false);
            pressed_.setVisible(false);

            if (onClick_ != null) {
               onClick_();
            }
         }
      }

      /// <summary>
      /// Hover, down and out only swap the visible state object, and only while active. This way
      /// the disabled graphic shown by setActive(false) is never replaced.
      /// </summary>
      private void onBtnHover() {
         if (active_) {
            default_.setVisible(false);
            hover_.setVisible(true);
            pressed_.setVisible(false);
         }
      }

      private void onBtnDown() {
         if (active_) {
            default_.setVisible(false);
            hover_.setVisible(false);
            pressed_.setVisible(true);
         }
      }

      private void onBtnOut() {
         if (active_) {
            default_.setVisible(true);
            hover_.setVisible(false);
            pressed_.setVisible(false);
         }
      }

      /// <summary>
      /// Reports btnWidth_, which is even-rounded for shape-based buttons but is the given width
      /// for the four-graphic position overload.
      /// </summary>
      public float width_ {
         get {
            return btnWidth_;
         }
      }

      public float height_ {
         get {
            return btnHeight_;
         }
      }

      // when a button is set inactive it's graphic is replaced with the disabled graphic and cannot be interacted with.
      // this also does NOT alert that an onClick should be served. so this can be used for toggle buttons etc.
      public void setActive(bool active) {
         // Setting the current state again does nothing. Either branch shows its target graphic
         // only if the button is visible, so toggling activity on a hidden button keeps everything
         // hidden until setVisible(true).
         if (active != active_) {
            if (active) {
               // GraphicScene Objects are always visible if they are constructed visible - so have to make sure to reset here
               disabled_.setVisible(false);
               default_.setVisible(visible_);
               hover_.setVisible(false);
               pressed_.setVisible(false);
            }
            else {
               // GraphicScene Objects are always visible if they are constructed visible - so have to make sure to reset here
               disabled_.setVisible(visible_);
               default_.setVisible(false);
               hover_.setVisible(false);
               pressed_.setVisible(false);
            }
            
            active_ = active;
         }
      }

      public void setVisible(bool visible) {
         // Showing picks default or disabled by active_ and re-registers the interactive object
         // with InputMgr, while hiding clears all four and unregisters it. Constructors start with
         // visible_ true and already registered, so a first setVisible(true) does nothing.
         if (visible_ != visible) {
            visible_ = visible;
            if (visible) {
               if (active_) {
                  // GraphicScene Objects are always visible if they are constructed visible - so have to make sure to reset here
                  default_.setVisible(true);
               }
               else {
                  disabled_.setVisible(true);
               }
               InputMgr.Instance.addInteractiveObject(interactiveObj_);
            }
            else {
               // GraphicScene Objects are always visible if they are constructed visible - so have to make sure to reset here
               disabled_.setVisible(false);
               default_.setVisible(false);
               hover_.setVisible(false);
               pressed_.setVisible(false);
               InputMgr.Instance.removeInteractiveObject(interactiveObj_);
            }
         }
      }

      public bool isVisible() {
         return visible_;
      }

      public void setOnClick(Action onClick) {
         onClick_ = onClick;
      }
      
      /// <summary>
      /// Offsets are floored to whole pixels before being applied, so (2.7, -0.3) becomes (2, -1).
      /// All four state objects, the bounds and the hit shape move together, and getPosition reads
      /// from default_, which this keeps current.
      /// </summary>
      public void move(Vector2 dist) {
         dist.x = Mathf.Floor(dist.x);
         dist.y = Mathf.Floor(dist.y);
         default_.move(dist);
         hover_.move(dist);
         pressed_.move(dist);
         disabled_.move(dist);
         btnBounds_.move(dist);
         interactiveObj_.move(dist);
      }

      /// <summary>
      /// Moves the bounds' center to pos, subject to move's flooring. Center (50, 50) and pos
      /// (60.5, 40.2) give a delta of (10.5, -9.8), floored to (10, -10), which ends at (60, 40).
      /// </summary>
      public void moveTo(Vector2 pos) {
         move(pos - btnBounds_.center_);
      }

      public Vector2 getPosition() {
         return default_.getPosition();
      }

      public AABBox getBounds() {
         return btnBounds_;
      }
      
      public void setZGroup(ZGroup zGroup) {
         default_.setZGroup(zGroup);
         hover_.setZGroup(zGroup);
         pressed_.setZGroup(zGroup);
         disabled_.setZGroup(zGroup);
         interactiveObj_.setZGroup(zGroup);
      }

      public void setZIndex(int z) {
         default_.setZIndex(z);
         hover_.setZIndex(z);
         pressed_.setZIndex(z);
         disabled_.setZIndex(z);
         interactiveObj_.setZIndex(z);
      }
      
      public void setInputGroups(uint inputGroups) {
         interactiveObj_.setInputGroups(inputGroups);
      }
      
      public void setAlpha(float alpha) {
         default_.setAlpha(alpha);
         hover_.setAlpha(alpha);
         pressed_.setAlpha(alpha);
         disabled_.setAlpha(alpha);
      }
      
      /// <summary>
      /// Reads default_'s alpha, which matches the other three after setAlpha because it sets all
      /// four.
      /// </summary>
      public float getAlpha() {
         return default_.getAlpha();
      }
      
      /// <summary>
      /// Releases the four state objects and unregisters the interactive object.
      /// </summary>
      public void free() {
         default_.free();
         hover_.free();
         pressed_.free();
         disabled_.free();
         InputMgr.Instance.removeInteractiveObject(interactiveObj_);
      }
      
      Vector2 btnPos_;
      float btnWidth_;
      float btnHeight_;
      AABBox btnBounds_;
      GraphicSceneObject disabled_;
      GraphicSceneObject default_;
      GraphicSceneObject hover_;
      GraphicSceneObject pressed_;
      Action onClick_;
      InteractiveObject interactiveObj_;
      /// <summary>
      /// Every constructor sets visible_ to true. active_ starts true, so the handlers respond from
      /// the start.
      /// </summary>
      bool visible_ = false;
      bool active_ = true;
   }
}

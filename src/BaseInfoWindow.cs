/*
 * Shows an overlay info window above a base. The constructor sizes a window around a description
 * graphic, adds a background and the description to the overlay scene at zero alpha, and registers
 * two input shapes. Each frame, update raises the alpha of every image toward WINDOW_ALPHA and
 * reports whether the window is still open. A click on the screen-sized shape calls close, which
 * hides the images and unregisters the input shapes; free must follow to release the images and
 * the interactive objects.
 */
using System.Collections.Generic;
using UnityEngine;

using Collision;
using Gfx;
using Input;
using Math;
using Scene;
using Util;

namespace Game {
  public class BaseInfoWindow : IUIUpdatedObjectConditional, IUIHoverListener {

    public BaseInfoWindow(Base baseRef) {
      open_ = true;
      base_ = baseRef;
      Graphic descGfx = CreateBaseDescription(baseRef);

      Vector2 sceneWndPos = new Vector2();
      AABBox sceneWndDims = new AABBox();

      AABBox parentDims = baseRef.shape_.getBounds();
      AABBox screenDims = Game.GetInfoDisplayBounds();
      AABBox contentDims = descGfx.getBounds();
      WindowUtil.GetWindowBounds(parentDims, contentDims.width_, contentDims.height_,
                                 screenDims, WindowPositions.TOP, ref sceneWndPos, ref sceneWndDims);

      Graphic bgGfx = WindowUtil.CreateAnchoredWindowBgArt(sceneWndPos, sceneWndDims);
      // The description sits one border in from the window's left edge, and three borders plus one
      // text height down from its top.
      Vector2 descOrigin = new Vector2(sceneWndDims.l_ + WindowUtil.BORDER,
                                       sceneWndDims.t_ + WindowUtil.BORDER + WindowUtil.BORDER + WindowUtil.TEXT_HEIGHT + WindowUtil.BORDER);

      GraphicSceneObject backgroundObj = new GraphicSceneObject(bgGfx, SceneType.OVERLAY);
      descObj_ = new GraphicSceneObject(descGfx, SceneType.OVERLAY, descOrigin);

      SceneMgr.Instance.addSceneObject(backgroundObj);
      SceneMgr.Instance.addSceneObject(descObj_);
      imgs_.Add(backgroundObj);
      imgs_.Add(descObj_);

      // There are two input shapes. One covers the whole info display area and closes the window
      // when clicked. The other covers just the window and only gets hover callbacks.
      CollisionPoly bgShape = new CollisionPoly(screenDims);
      CollisionPoly windowShape = new CollisionPoly(sceneWndDims);
      screenInterObj_ = new InteractiveObject(bgShape, SceneType.OVERLAY, ZGroup.DEFAULT,
                                              0, InputGroup.GAMEPLAY.flag_, true, close);
      wndInterObj_ = new InteractiveObject(windowShape, SceneType.OVERLAY, ZGroup.DEFAULT,
                                           0, InputGroup.GAMEPLAY.flag_, true, null, onHover, onHoverOut);

      InputMgr.Instance.addInteractiveObject(screenInterObj_);
      InputMgr.Instance.addInteractiveObject(wndInterObj_);

      descOrigin.x = sceneWndDims.center_.x;
      descOrigin.y = sceneWndDims.b_ - WindowUtil.BORDER;

      // Every image starts fully transparent so that update can fade them in.
      for (int i = 0, n = imgs_.Count; i < n; ++i) {
        GraphicSceneObject imgObj = imgs_[i];
        imgObj.setAlpha(0.0f);
      }

      descGfx.free();
      bgGfx.free();
    }

    /// <summary>
    /// Builds only a title text. Each call makes a new graphic, which the caller frees after
    /// handing it on, as the constructor and onBuild do.
    /// </summary>
    private static Graphic CreateBaseDescription(Base baseRef) {
      Vector2 origin = new Vector2();

      // title
      Text titleGfx = new Text("Space Colony", FontMgr.DROID_BOLD, 12, ColorUtil.LIGHT_BLUE, TextAlignment.Left);
      origin.y += titleGfx.height_;

      return (titleGfx);
    }

    /// <summary>
    /// imgs_[0] is the background, and its alpha stands for all the images. Alpha rises by
    /// 1/FADE_IN_TIME per second and stops at WINDOW_ALPHA, which it reaches after WINDOW_ALPHA *
    /// FADE_IN_TIME seconds. Returning open_ lets the caller stop updating once close has run.
    /// </summary>
    public bool update(float elapsedTime) {
      GraphicSceneObject imgObj = imgs_[0];
      float alpha = imgObj.getAlpha();
      float increase = elapsedTime / WindowUtil.FADE_IN_TIME;
      float newAlpha = alpha + increase;
      if (newAlpha > WindowUtil.WINDOW_ALPHA) {
        newAlpha = WindowUtil.WINDOW_ALPHA;
      }

      for (int i = 0, n = imgs_.Count; i < n; ++i) {
        imgObj = imgs_[i];
        imgObj.setAlpha(newAlpha);
      }

      return (open_);
    }

    /// <summary>
    /// Charges the base's worker cost only when the game can pay it, then creates the worker and
    /// swaps in a rebuilt description. If the game can't pay, nothing changes.
    /// </summary>
    private void onBuild() {
      Game worldRef = GameMgr.Instance.getGame();
      uint cost = base_.getWorkerCost();

      if (worldRef.canPay(cost) == true) {
        worldRef.removeMinerals(cost);
        base_.createWorker();

        // update the description
        Graphic descGfx = CreateBaseDescription(base_);
        descObj_.setGraphic(descGfx);
        descGfx.free();
      }
    }

    private void onHover() {
    }

    private void onHoverOut() {
    }

    /// <summary>
    /// Guarded by open_, so repeated calls do nothing. It only hides and unregisters; the images
    /// and interactive objects stay allocated until free.
    /// </summary>
    public void close() {
      if (open_ == true) {
        open_ = false;

        for (int i = 0, n = imgs_.Count; i < n; ++i) {
          GraphicSceneObject imgObj = imgs_[i];
          imgObj.setVisible(false);
        }

        InputMgr.Instance.removeInteractiveObject(screenInterObj_);
        InputMgr.Instance.removeInteractiveObject(wndInterObj_);
      }
    }

    public void fakeHover(Vector2 pos) {
    }

    public void free() {
      if (open_ == true) {
        base_ = null;
      }

      imgs_.ClearAndFree();
      wndInterObj_.free();
      screenInterObj_.free();
    }

    private bool open_;
    private Base base_;

    private InteractiveObject wndInterObj_;
    private InteractiveObject screenInterObj_;

    /// <summary>
    /// Holds the background at index 0 and the description after it, and update relies on that
    /// order.
    /// </summary>
    private List<GraphicSceneObject> imgs_ = new List<GraphicSceneObject>();
    private GraphicSceneObject descObj_;
  }
}

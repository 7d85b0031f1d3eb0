/*
 * Shows an end-of-game panel made of a darkened backdrop, a bordered box, a title, three lines of
 * text, a signature and an accept button, stacked along y inside a box sized from the measured
 * text when the class loads. The constructor builds and registers the scene objects, places them
 * in order and registers two hit areas and a BACK listener whose handlers do nothing. update fades
 * the group in while open and out after close, which the accept button calls, and returns true
 * until the fade-out ends. free undoes the registrations and releases the graphics.
 */
using UnityEngine;
using System.Collections.Generic;
using Scene;
using Gfx;
using Input;
using Util;
using Collision;
using Math;
using System;

namespace Game {
  public class EndGameWindow : IUIUpdatedObjectConditional {
    private static readonly int TITLE_FONT_SIZE = 24;
    private static readonly int FONT_SIZE = 10;
    private static readonly float TEXT_MAX_WIDTH = 320f;

    /// <summary>
    /// Static initializers run in textual order, so each bounds field must come before the Text
    /// whose factory fills it through ref; otherwise its new AABBox() would overwrite the measured
    /// box. The totals below must also come after every text field.
    /// </summary>
    private static readonly Math.AABBox TitleBounds = new AABBox();
    private static readonly Text Title = CreateTitle("SERVERS DEFENDED", TITLE_FONT_SIZE, ref TitleBounds);

    private static readonly AABBox TextBounds = new AABBox();
    private static readonly Text Text = CreateText("Congratulations!", FONT_SIZE + 1, ref TextBounds);

    private static readonly AABBox TextBounds2 = new AABBox();
    private static readonly Text Text2 = CreateText(
        "Please enjoy the remaining Challenge maps\n and Survival mode",  FONT_SIZE, ref TextBounds2);

    private static readonly AABBox TextBounds3 = new AABBox();
    private static readonly Text Text3 = CreateText("Thank you for playing!",  FONT_SIZE, ref TextBounds3);

    private static readonly Math.AABBox SignatureBounds = new AABBox();
    private static readonly Text Signature = CreateSignature("                        -Bririnia", FONT_SIZE, ref SignatureBounds);

    private static readonly Graphic ACCEPT_GFX = UiButton.CreateAcceptGraphic(8f);
    /// <summary>
    /// Half the accept graphic's width plus 13 of padding, rounded down: a graphic 40 wide gives
    /// floor(20 + 13) = 33, so the button box spans -33 to 33.
    /// </summary>
    private static readonly int BUTTON_HALF_W = Mathf.FloorToInt(ACCEPT_GFX.width_ * 0.5f + 13);
    private static readonly int BUTTON_HALF_H = 12;
    private static readonly Math.AABBox BUTTON_BOUNDS = new AABBox(-BUTTON_HALF_W, BUTTON_HALF_W,
                                                                        -BUTTON_HALF_H, BUTTON_HALF_H);

    /// <summary>
    /// Adds every element's height between two borders, with three SPACERs for the three gaps that
    /// use SPACER in the constructor's layout.
    /// </summary>
    private static readonly float TOTAL_HEIGHT = WindowUtil.BORDER +
                                                 TitleBounds.height_ + WindowUtil.SPACER * 3 +
                                                 TextBounds.height_ + TextBounds2.height_ + TextBounds3.height_ +
                                                 SignatureBounds.height_ + BUTTON_BOUNDS.height_ + WindowUtil.BORDER;

    /// <summary>
    /// The widest element plus a border on each side, so the box fits the longest line or the
    /// button.
    /// </summary>
    private static readonly float TOTAL_WIDTH = WindowUtil.BORDER +
                                                Mathf.Max(TitleBounds.width_,
                                                Mathf.Max(TextBounds.width_,
                                                Mathf.Max(TextBounds2.width_,
                                                Mathf.Max(TextBounds3.width_,
                                                Mathf.Max(SignatureBounds.width_,
                                                BUTTON_BOUNDS.width_)))))
                                                 + WindowUtil.BORDER;

    private static readonly Math.AABBox BG_DIMS = new AABBox(TOTAL_WIDTH, TOTAL_HEIGHT, true);
    private static readonly Graphic BG_GFX = new VectorArt(BG_DIMS,
                                                           WindowUtil.BORDER_COLOR, WindowUtil.BORDER_LINE_WIDTH,
                                                           WindowUtil.BG_COLOR);

    private List<GraphicSceneObject> gfxObjs_ = new List<GraphicSceneObject>();
    private bool open_;
    private float alpha_;
    private uint inputGroups_;
    private Button acceptBtn_;
    private InteractiveObject bgClick_;
    private InteractiveObject bgClickInterceptor_;

    public EndGameWindow(Vector2 centerPos, SceneType sceneType, ZGroup zGroup, uint inputGroups) {
      open_ = true;
      inputGroups_ = inputGroups;

      GraphicSceneObject bgOverlay = new GraphicSceneObject(WindowUtil.DARKENED_BG_ART,
                                                            sceneType, centerPos, zGroup, 10);
      GraphicSceneObject bg = new GraphicSceneObject(BG_GFX, sceneType, centerPos, zGroup, 10);
      GraphicSceneObject gfxTitle = new GraphicSceneObject(Title, sceneType, zGroup, 10);
      GraphicSceneObject gfxText = new GraphicSceneObject(Text, sceneType, zGroup, 10);
      GraphicSceneObject gfxText2 = new GraphicSceneObject(Text2, sceneType, zGroup, 10);
      GraphicSceneObject gfxText3 = new GraphicSceneObject(Text3, sceneType, zGroup, 10);
      GraphicSceneObject gfxSignature= new GraphicSceneObject(Signature, sceneType, zGroup, 10);

      SceneMgr.Instance.addSceneObject(bgOverlay);
      SceneMgr.Instance.addSceneObject(bg);
      SceneMgr.Instance.addSceneObject(gfxTitle);
      SceneMgr.Instance.addSceneObject(gfxText);
      SceneMgr.Instance.addSceneObject(gfxText2);
      SceneMgr.Instance.addSceneObject(gfxText3);
      SceneMgr.Instance.addSceneObject(gfxSignature);

      acceptBtn_ = new Button(BUTTON_BOUNDS, ACCEPT_GFX, sceneType, zGroup, 0, inputGroups, onAcceptClick);

      gfxObjs_.Add(bgOverlay);
      gfxObjs_.Add(bg);
      gfxObjs_.Add(gfxTitle);
      gfxObjs_.Add(gfxText);
      gfxObjs_.Add(gfxText2);
      gfxObjs_.Add(gfxText3);
      gfxObjs_.Add(gfxSignature);

      // Starts at the box's -y edge plus a border and walks along y, each step adding the previous
      // element's half height and the next one's half height. The pixel tweaks (-3, -5, +5, +3)
      // add up to zero, so the button's far edge lands one border inside +TOTAL_HEIGHT/2.
      Vector2 curPos = centerPos;
      curPos += new Vector2(0f, -TOTAL_HEIGHT / 2f + WindowUtil.BORDER + TitleBounds.height_ / 2f);
      gfxTitle.moveTo(curPos);
      // Shifts only the title by 2; curPos is unchanged, so the later elements ignore this offset.
      gfxTitle.move(Vector2Util.UNIT_Y * 2);

      curPos.y += TitleBounds.height_ / 2f + TextBounds.height_ / 2f + WindowUtil.SPACER - 3;
      gfxText.moveTo(curPos);

      curPos.y += TextBounds.height_ / 2f + TextBounds2.height_ / 2f + WindowUtil.SPACER - 5;
      gfxText2.moveTo(curPos);

      curPos.y += TextBounds2.height_ / 2f + TextBounds3.height_ / 2f + WindowUtil.SPACER + 5;
      gfxText3.moveTo(curPos);

      curPos.y += TextBounds3.height_ / 2f + SignatureBounds.height_ / 2f;
      gfxSignature.moveTo(curPos);

      curPos.y += SignatureBounds.height_ / 2f + BUTTON_BOUNDS.height_ / 2f + 3;
      acceptBtn_.moveTo(curPos);

      // Starting at -1 makes setAlpha(0) see a change, so every object is set fully transparent
      // before the first fade-in step. Starting at 0 would skip the loop and leave the objects at
      // their own alpha.
      alpha_ = -1;
      setAlpha(0f);

      // Hit area matching the background box, grown by 1 and centred like it.
      Math.AABBox bgClickDims = BG_DIMS;
      bgClickDims.dialate(1f);
      bgClickDims.moveTo(centerPos);

      // Second hit area covering the viewport grown by 10; both hit areas call doNothing when
      // used.
      Math.AABBox bgClickInterceptorDims = ViewportType.WINDOWS.getDims();
      bgClickInterceptorDims.dialate(10f);

      bgClick_ = new InteractiveObject(new CollisionPoly(bgClickInterceptorDims),
                                       sceneType, zGroup, 10, inputGroups_, false, doNothing);

      bgClickInterceptor_ = new InteractiveObject(new CollisionPoly(bgClickDims),
                                                  sceneType, zGroup, 10, inputGroups_, false, doNothing);

      InputMgr.Instance.addInteractiveObject(bgClick_);
      InputMgr.Instance.addInteractiveObject(bgClickInterceptor_);

      acceptBtn_.setZIndex(10);

      // Registers the bool-returning doNothing overload, which returns false, for BACK presses in
      // this window's input groups. free removes it by the same method group, which matches
      // because delegates for the same instance and method compare equal.
      InputMgr.Instance.addInputActionListener(InputAction.BACK, InputState.PRESSED, inputGroups_, doNothing);
    }

    private void onAcceptClick() {
      close();
    }

    /// <summary>
    /// Only clears the flag; the fade-out and the false result that ends the window come from later
    /// update calls.
    /// </summary>
    public void close() {
      open_ = false;
    }

    public void fakeHover(Vector2 pos) {

    }

    /// <summary>
    /// Each call moves alpha by elapsedTime divided by the fade time, so a fade time of 0.5 and an
    /// elapsed time of 0.1 change it by 0.2. Clamp01 in setAlpha lets alpha reach exactly 0, so the
    /// result is false once the window is closed and faded out.
    /// </summary>
    public bool update(float elapsedTime) {
      if (open_) {
        setAlpha(alpha_ + elapsedTime / WindowUtil.FADE_IN_TIME);
      }
      else {
        setAlpha(alpha_ - elapsedTime / WindowUtil.FADE_OUT_TIME);
      }

      return open_ || alpha_ > 1e-6f;
    }

    /// <summary>
    /// Clamps to [0,1] and touches the objects only when the value changes, so repeated calls at
    /// full or zero opacity skip the loop.
    /// </summary>
    private void setAlpha(float alpha) {
      alpha = Mathf.Clamp01(alpha);

      if (alpha_ != alpha) {
        alpha_ = alpha;

        foreach (GraphicSceneObject gfxObj in gfxObjs_) {
          gfxObj.setAlpha(alpha_);
        }

        acceptBtn_.setAlpha(alpha_);
      }
    }

    /// <summary>
    /// Uppercases the string and wraps it at TEXT_MAX_WIDTH. The bounds come back through ref, so
    /// the static initializers can feed the size totals.
    /// </summary>
    private static Text CreateTitle(string title, int fontSize, ref AABBox outBounds) {
      Text temp = new Text(title.ToUpper(), FontMgr.RECKENER, fontSize,
                           Base.SHIELD_GREEN,
                           TextAlignment.Center, TEXT_MAX_WIDTH);
      outBounds = temp.getBounds();
      return temp;
    }

    private static Text CreateText(string text, int fontSize, ref AABBox outBounds) {
      Text temp = new Text(text, FontMgr.DROID_MONO, fontSize,
                           Base.SHIELD_GREEN,
                           TextAlignment.Center, TEXT_MAX_WIDTH);
      outBounds = temp.getBounds();
      return temp;
    }

    /// <summary>
    /// Unlike CreateText, it passes no maximum width.
    /// </summary>
    private static Text CreateSignature(string text, int fontSize, ref AABBox outBounds) {
      Text temp = new Text(text, FontMgr.DROID_MONO, fontSize,
                           Base.SHIELD_GREEN,
                           TextAlignment.Center);
      outBounds = temp.getBounds();
      return temp;
    }

    private void doNothing() { }
    private bool doNothing(InputAction action, InputState state) {
      return false;
    }

    /// <summary>
    /// Removes the BACK listener, then releases the tracked scene objects, the button and both hit
    /// areas, which covers everything the constructor registered.
    /// </summary>
    public void free() {
      InputMgr.Instance.removeInputActionListener(InputAction.BACK, InputState.PRESSED, inputGroups_, doNothing);
      ListUtil.ClearAndFree(gfxObjs_);
      acceptBtn_.free();
      bgClick_.free();
      bgClickInterceptor_.free();
    }
  }
}

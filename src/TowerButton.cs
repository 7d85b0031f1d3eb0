/*
 * Drives one tower-purchase button in the overlay. It draws the background, tower icon, shortcut
 * text, cost text, a cancel mark, a cooldown timer and a chip-line border, and receives clicks and
 * hovers through an InteractiveObject. Clicking toggles a selected state shared through
 * CurrClickedBtn, so selecting one button deselects the previous one, and asks TowerMgr for a
 * tower builder whose onClose and onCancel callbacks report back. onClose starts the cooldown that
 * update advances each frame. update also rechecks whether the game can pay cost_ and, when that
 * changes, swaps the graphic, the alpha and a small vertical shift.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using Glitch;
using Collision;
using Scene;
using Input;
using Sound;
using Gfx;
using Loading;

using Util;
using GameUtil;
using MathUtil = Math.MathUtil;
using VectorUtil = Math.Vector2Util;

namespace Game
{

//----------------------------------------------------------------------------

public class TowerButton : UiButton
{
    /// <summary>
    /// Amount a decoy's cost rises on each completed placement in onClose and falls in
    /// decrementCost.
    /// </summary>
    private static readonly uint DECOY_COST_INCREMENT = 15;
    /// <summary>
    /// Extra dimming of the tower icon while fadedType_ is set, which happens while the button is
    /// selected.
    /// </summary>
    private static readonly float FADED_TYPE_ALPHA_RATIO = 0.3f;
    /// <summary>
    /// Fraction of the remaining cooldown that resetCooldownPartially skips.
    /// </summary>
    private static readonly float PARTIAL_RESET_RATIO = 0.5f;
    /// <summary>
    /// Inset by half the border width, so the timer fill built from these points sits inside the
    /// border line.
    /// </summary>
    private static readonly float INNER_HALF_WIDTH = HALF_WIDTH - Button.BORDER_LINE_WIDTH*.5f;
    private static readonly float INNER_HALF_HEIGHT = HALF_HEIGHT - Button.BORDER_LINE_WIDTH*.5f;
    private static readonly List<Vector2> BUTTON_POINTS = ListUtil.Create(
        new Vector2(-HALF_WIDTH, -HALF_HEIGHT),
        new Vector2(HALF_WIDTH, -HALF_HEIGHT),
        new Vector2(HALF_WIDTH,  HALF_HEIGHT),
        new Vector2(-HALF_WIDTH,  HALF_HEIGHT)
    );
    private static readonly List<Vector2> INNER_BUTTON_POINTS = ListUtil.Create(
        new Vector2(-INNER_HALF_WIDTH, -INNER_HALF_HEIGHT),
        new Vector2(INNER_HALF_WIDTH, -INNER_HALF_HEIGHT),
        new Vector2(INNER_HALF_WIDTH,  INNER_HALF_HEIGHT),
        new Vector2(-INNER_HALF_WIDTH,  INNER_HALF_HEIGHT)
    );


    /// <summary>
    /// Background object whose graphic is swapped among the up, down, hover, disabled and lock
    /// variants below.
    /// </summary>
    private GraphicSceneObject btnObj_;
    private GraphicSceneObject typeObj_;
    private GraphicSceneObject cancelObj_;
    private GraphicSceneObject shortcutObj_;
    private ChipLineAnimSceneObject chipObj_;
    /// <summary>
    /// Visible only while onCooldown_; its ratio runs from currTime_/cooldown_ up to 1.
    /// </summary>
    private TimerShape recastTimer_;
    private InteractiveObject interObj_;
    /// <summary>
    /// True while this button holds a tower builder; onClick toggles it and unclick clears it.
    /// </summary>
    private bool clicked_;

    private Graphic upGfx_;
    private Graphic downGfx_;
    private Graphic upHoverGfx_;
    private Graphic downHoverGfx_;
    private Graphic disabledGfx_;
    private Graphic lockGfx_;

    private TowerType type_ = null;
    private TowerMgr towerMgrRef_ = null;
    /// <summary>
    /// Handle from createTowerBuilder, set only while clicked_ and handed back to
    /// clearTowerBuilder.
    /// </summary>
    private TowerBuilderId towerBuilderId_ = null;

    /// <summary>
    /// Seconds elapsed in the current cooldown; reset to 0 when the cooldown ends.
    /// </summary>
    private float currTime_;
    private bool onCooldown_;
    private float cooldown_;

    /// <summary>
    /// Current price. It starts at the first cost entry and changes only for decoys.
    /// </summary>
    private uint cost_;

    private bool visible_;
    /// <summary>
    /// True when the game can pay cost_ and the button is off cooldown; recomputed in update.
    /// </summary>
    private bool canBuild_;
    /// <summary>
    /// Last alpha passed to setAlpha, reapplied whenever canBuild_ or fadedType_ changes.
    /// </summary>
    private float alpha_;

    private bool locked_;
    private bool fadedType_;
    private bool hover_;

    public TowerButton(Vector2 pos, TowerType type, TowerMgr towerMgrRef, string shortcut)
    {
        // The position is floored to whole pixels.
        pos_.x = Mathf.Floor(pos.x);
        pos_.y = Mathf.Floor(pos.y);

        type_ = type;
        towerMgrRef_ = towerMgrRef;

        TowerCost cost = type.costs_[0];
        cost_ = cost.minerals_;
        Graphic typeGfx = type.getGraphic();
        // Free towers (cost 0) get plain background clones with no cost text, and their icon keeps
        // its unshifted position.
        if (cost_ != 0)
        {
            typeGfx.move(IMG_OFFSET);
            Text minText = new Text(cost_.ToString(), FontMgr.RECKENER, UiButton.MINERAL_FONT_SIZE,
                           UiMgr.RESOURCE_FONT_COLOR, TextAlignment.Center);
            minText.move(MINERAL_TXT_OFFSET);

            upGfx_ = new Graphic(UiButton.BG_GFX, minText);
            upHoverGfx_ = new Graphic(UiButton.HOVER_BG_GFX, minText);

            // Alpha is lowered after the up graphics are built, so the down, down-hover and
            // disabled variants all show faded cost text.
            minText.setAlpha(0.3f);
            downGfx_ = new Graphic(UiButton.BG_GFX, minText);
            downHoverGfx_ = new Graphic(UiButton.HOVER_BG_GFX, minText);

            disabledGfx_ = new Graphic(UiButton.DISABLED_BG_GFX, minText);
            minText.free();
        }
        else
        {
            upGfx_ = UiButton.BG_GFX.Clone() as Graphic;
            upHoverGfx_ = UiButton.HOVER_BG_GFX.Clone() as Graphic;
            downGfx_ = UiButton.BG_GFX.Clone() as Graphic;
            downHoverGfx_ = UiButton.HOVER_BG_GFX.Clone() as Graphic;
            disabledGfx_ = UiButton.DISABLED_BG_GFX.Clone() as Graphic;
        }
        Graphic bg = new Graphic(typeGfx);
        lockGfx_ = new Graphic(UiButton.LOCK_BG_GFX, UiButton.LOCK_GRAPHIC);

        btnObj_ = new GraphicSceneObject(upGfx_, SceneType.OVERLAY, pos_);
        typeObj_ = new GraphicSceneObject(bg, SceneType.OVERLAY, pos_);
        cancelObj_ = new GraphicSceneObject(CANCEL_GFX, SceneType.OVERLAY, pos_);
        Vector2 shortcutPos = new Vector2(
                pos_.x + SHORTCUT_OFFSET.x,
                pos_.y + SHORTCUT_OFFSET.y);
        Text txt = new Text(shortcut, FontMgr.DROID_MONO, SHORTCUT_FONT_SIZE,
                            ColorUtil.WHITE, TextAlignment.Center);
        shortcutObj_ = new GraphicSceneObject(txt, SceneType.OVERLAY, shortcutPos);
        txt.free();

        typeGfx.free();
        bg.free();

        SceneMgr.Instance.addSceneObject(btnObj_);
        SceneMgr.Instance.addSceneObject(typeObj_);
        SceneMgr.Instance.addSceneObject(shortcutObj_);

        recastTimer_ = new TimerShape(INNER_BUTTON_POINTS, VectorUtil.ZERO,
                UiButton.TIMER_BG, SceneType.OVERLAY, ZGroup.OVERLAY, 0);
        recastTimer_.moveTo(pos_);

        SceneMgr.Instance.addSceneObject(cancelObj_);
        // The timer and cancel mark start hidden; they appear on cooldown and on selection.
        recastTimer_.setVisible(false);
        cancelObj_.setVisible(false);

        // The hit box is the button rectangle centred on pos_ with its edges floored. It is
        // written into the shared UiButton.BUTTON_SHAPE before the InteractiveObject is built from
        // it.
        float xLeft = pos_.x - UiButton.BUTTON_WIDTH * 0.5f;
        float yTop = pos_.y - UiButton.BUTTON_HEIGHT * 0.5f;
        yTop = Mathf.Floor(yTop);
        xLeft = Mathf.Floor(xLeft);
        UiButton.BUTTON_SHAPE.reset(xLeft, xLeft + UiButton.BUTTON_WIDTH, yTop,
                                    yTop + UiButton.BUTTON_HEIGHT);
        interObj_ = new InteractiveObject(UiButton.BUTTON_SHAPE,
            SceneType.OVERLAY, ZGroup.DEFAULT, 0,
            InputGroup.GAMEPLAY.flag_, false,
            onClick, onHover, onHoverOut);
        InputMgr.Instance.addInteractiveObject(interObj_);

        // The border animation is shown only while the button is selected.
        chipObj_ = new ChipLineAnimSceneObject(BUTTON_POINTS,
            4, 0.0f, Base.SHIELD_GREEN, SceneType.OVERLAY, ZGroup.DEFAULT, 1);
        SceneMgr.Instance.addSceneObject(chipObj_);
        chipObj_.moveTo(pos);
        chipObj_.setVisible(false);

        currTime_ = 0.0f;
        clicked_ = false;
        cooldown_ = cost.cooldown_;
        onCooldown_ = false;
        visible_ = true;
        canBuild_ = true;
        alpha_ = 1.0f;
        locked_ = false;
        // update advances the cooldown only once started_ is true.
        started_ = false;
        fadedType_ = false;
        hover_ = false;
    }

    //------------------------------------------------------------------------
    public override void move(Vector2 dist)
    {
        // Every child object moves by the same offset. The hit box is then rebuilt from the new
        // centre, with edges rounded up.
        btnObj_.move(dist);
        typeObj_.move(dist);
        recastTimer_.move(dist);
        cancelObj_.move(dist);
        shortcutObj_.move(dist);

        chipObj_.move(dist);

        pos_ += dist;
        float yTop = pos_.y - UiButton.BUTTON_HEIGHT * 0.5f;
        yTop = Mathf.Ceil(yTop);
        float xLeft = pos_.x - UiButton.BUTTON_WIDTH * 0.5f;
        xLeft = Mathf.Ceil(xLeft);
        UiButton.BUTTON_SHAPE.reset(xLeft, xLeft + UiButton.BUTTON_WIDTH,
                                    yTop, yTop + UiButton.BUTTON_HEIGHT);
        interObj_.setShape(UiButton.BUTTON_SHAPE);
    }

    //------------------------------------------------------------------------
    public override void moveTo(Vector2 pos)
    {
        Vector2 dist = pos - pos_;
        move(dist);
    }

    //------------------------------------------------------------------------
    public override void setZIndex(int zIndex)
    {
        btnObj_.setZIndex(zIndex);
        typeObj_.setZIndex(zIndex);
        recastTimer_.setZIndex(zIndex);
        cancelObj_.setZIndex(zIndex);
        interObj_.setZIndex(zIndex);
        shortcutObj_.setZIndex(zIndex);
    }

    //------------------------------------------------------------------------
    public override int getZIndex()
    {
        return btnObj_.getZIndex();
    }

    //------------------------------------------------------------------------
    public override void setAlpha(float alpha)
    {
        // alpha_ keeps the unmodified value. The button, cancel mark and timer use it directly,
        // while the shortcut and icon get reduced copies.
        alpha_ = alpha;
        cancelObj_.setAlpha(alpha);
        recastTimer_.setAlpha(alpha);
        btnObj_.setAlpha(alpha);
        if (!canBuild_) alpha *= 0.5f;
        shortcutObj_.setAlpha(alpha);
        if (fadedType_) alpha *= FADED_TYPE_ALPHA_RATIO;
        // The icon's alpha is shown by darkening the tower colour by 1 - alpha. For example, alpha
        // 1 with canBuild_ false and fadedType_ true gives 1 × 0.5 × 0.3 = 0.15, so the colour is
        // darkened by 0.85.
        typeObj_.setColor(ColorUtil.DarkenedCopy(type_.color_, (1f - alpha)));
    }

    //------------------------------------------------------------------------
    public override float getAlpha()
    {
        return alpha_;
    }

    //------------------------------------------------------------------------
    public override void setVisible(bool visible)
    {
        // Acts only when visibility changes, so repeated calls do not add the interactive object
        // twice.
        if (visible_ != visible)
        {
            visible_ = visible;
            if (visible)
            {
                btnObj_.setVisible(true);
                typeObj_.setVisible(true);
                shortcutObj_.setVisible(true);
                if (onCooldown_) recastTimer_.setVisible(true);
                InputMgr.Instance.addInteractiveObject(interObj_);
                // When shown again, the lock graphic takes precedence, then the cooldown graphic,
                // then affordability.
                if (locked_)
                {
                    btnObj_.setGraphic(lockGfx_);
                }
                else if (onCooldown_)
                {
                    btnObj_.setGraphic(disabledGfx_);
                }
                else
                {
                    btnObj_.setGraphic(canBuild_ ? upGfx_ : disabledGfx_);
                }
            }
            else
            {
                btnObj_.setVisible(false);
                typeObj_.setVisible(false);
                recastTimer_.setVisible(false);
                cancelObj_.setVisible(false);
                shortcutObj_.setVisible(false);
                InputMgr.Instance.removeInteractiveObject(interObj_);
            }
        }
    }

    //------------------------------------------------------------------------
    public override bool getVisible()
    {
        return visible_;
    }

    //------------------------------------------------------------------------
    public override void setLocked(bool locked)
    {
        locked_ = locked;
        if (locked_)
        {
            btnObj_.setGraphic(lockGfx_);
            // A locked button shows only the lock graphic, with the icon and shortcut hidden.
            typeObj_.setVisible(false);
            shortcutObj_.setVisible(false);
        }
        else
        {
            btnObj_.setGraphic(canBuild_ ? upGfx_ : disabledGfx_);
            typeObj_.setVisible(true);
            shortcutObj_.setVisible(true);
        }
    }

    //------------------------------------------------------------------------
    public override bool getLocked()
    {
        return locked_;
    }

    //------------------------------------------------------------------------
    public bool isOnCooldown()
    {
        return onCooldown_;
    }

    //------------------------------------------------------------------------
    public float getCooldownRatio()
    {
        // During a cooldown the ratio stays at or above 0 and below 1, because update ends the
        // cooldown once currTime_ reaches cooldown_.
        return currTime_ / cooldown_;
    }

    //------------------------------------------------------------------------
    public float getCooldownTime()
    {
        return cooldown_;
    }

    //------------------------------------------------------------------------
    public void resetCooldown()
    {
        currTime_ = 0.0f;
        onCooldown_ = false;
        recastTimer_.setVisible(false);
        // Ending the cooldown early restores the up or disabled graphic directly, regardless of
        // hover state.
        btnObj_.setGraphic(canBuild_ ? upGfx_ : disabledGfx_);
    }

    //------------------------------------------------------------------------
    public void resetCooldownPartially()
    {
        if (onCooldown_)
        {
            float fullDur = cooldown_;
            float remainingDur = fullDur - currTime_;
            // Example: cooldown_ 10 and currTime_ 4 leave 6 remaining, so currTime_ becomes 7;
            // update still ends the cooldown when it reaches 10.
            currTime_ += remainingDur * PARTIAL_RESET_RATIO;
        }
    }

    //------------------------------------------------------------------------
    public void decrementCost()
    {
        // Only decoy towers change price; this undoes one onClose increase.
        if(type_ == TowerType.DECOY_TOWER)
        {
            cost_ -= DECOY_COST_INCREMENT;
            updateMineralCost();
        }
    }

    //------------------------------------------------------------------------
    private void updateMineralCost()
    {
        // All five cost-bearing graphics are rebuilt, because the cost text is part of each one.
        upGfx_.free();
        upHoverGfx_.free();
        downGfx_.free();
        downHoverGfx_.free();
        disabledGfx_.free();

        Text minText = new Text(cost_.ToString(), FontMgr.RECKENER, UiButton.MINERAL_FONT_SIZE,
                       UiMgr.RESOURCE_FONT_COLOR, TextAlignment.Center);
        minText.move(MINERAL_TXT_OFFSET);

        upGfx_ = new Graphic(UiButton.BG_GFX, minText);
        upHoverGfx_ = new Graphic(UiButton.HOVER_BG_GFX, minText);

        minText.setAlpha(0.3f);
        downGfx_ = new Graphic(UiButton.BG_GFX, minText);
        downHoverGfx_ = new Graphic(UiButton.HOVER_BG_GFX, minText);

        disabledGfx_ = new Graphic(UiButton.DISABLED_BG_GFX, minText);
        minText.free();

        // Reselects the graphic that matches the current cooldown, affordability, selection and
        // hover state.
        if(onCooldown_)
        {
            btnObj_.setGraphic(disabledGfx_);
        }
        else
        {
            if(canBuild_)
            {
                if(clicked_)
                {
                    btnObj_.setGraphic(hover_ ? downHoverGfx_ : downGfx_);
                }
                else
                {
                    btnObj_.setGraphic(hover_ ? upHoverGfx_ : upGfx_);
                }
            }
            else
            {
                btnObj_.setGraphic(disabledGfx_);
            }
        }
    }

    //------------------------------------------------------------------------
    public override void update(float elapsedTime)
    {
        // Locked buttons freeze: neither the cooldown nor affordability is updated.
        if(!locked_)
        {
            if (started_ && onCooldown_) // NOTE: on cooldown means that the button has been clicked
            {
                currTime_ += elapsedTime;
                // On completion the timer is hidden and reset to full, and the button reverts to
                // its up or disabled graphic.
                if (currTime_ >= cooldown_)
                {
                    currTime_ = 0f;
                    onCooldown_ = false;
                    recastTimer_.setVisible(false);
                    recastTimer_.setTimerRatio(1f);
                    btnObj_.setGraphic(canBuild_ ? upGfx_ : disabledGfx_);
                }
                else
                {
                    // The timer fill tracks the elapsed fraction; for example, 3 of 12 seconds
                    // gives 0.25.
                    recastTimer_.setTimerRatio(currTime_ / cooldown_);
                }
            }

            Game game = GameMgr.Instance.getGame();
            // A button on cooldown always counts as unbuildable, so the change handling below also
            // runs when a cooldown starts or ends.
            bool canBuild = game.canPay(cost_) && !onCooldown_;
            if (canBuild_ != canBuild)
            {
                canBuild_ = canBuild;
                setAlpha(alpha_);
                if (canBuild_)
                {
                    // moveTo also rebuilds the hit box. An unbuildable button sits 5 units further
                    // along +y and returns when it becomes buildable again; for example, y 100
                    // becomes 105 and later 100.
                    moveTo(pos_ - VectorUtil.UNIT_Y * 5);
                    btnObj_.setGraphic(upGfx_);
                }
                else
                {
                    moveTo(pos_ + VectorUtil.UNIT_Y * 5);
                    btnObj_.setGraphic(disabledGfx_);
                }
            }

            chipObj_.update(elapsedTime);
        }
    }

    //------------------------------------------------------------------------
    public override void onClick(bool playSound)
    {
        // Locked buttons ignore clicks entirely.
        if(!locked_)
        {
            if (!onCooldown_)
            {
                Game game = GameMgr.Instance.getGame();

                // Only touch input rejects an unaffordable click here; otherwise selection
                // proceeds even when the cost cannot be paid.
                if (
                       EngineConstants.Instance.TOUCH_INPUT &&
                       !game.canPay(cost_)
                   )
                {
                    UiMgr uiMgr = GameMgr.Instance.getUiMgr();
                    uiMgr.displayLogMsg("Not enough data credits", MsgType.ERROR);

                    if(playSound)
                    {
                        SoundObj errSound = GameMgr.GetErrorSnd();
                        SoundMgr.Instance.playSound(errSound, 100);
                    }
                }
                else
                {
                    clicked_ = !clicked_;
                    if (clicked_)
                    {
                        // The previously selected button is deselected with playSound false, which
                        // keeps at most one button selected and silences its click.
                        if (CurrClickedBtn != null)
                        {
                            CurrClickedBtn.onClick(false);
                        }
                        CurrClickedBtn = this;
                        btnObj_.setGraphic(canBuild_ ? downGfx_ : disabledGfx_);
                        chipObj_.setVisible(true);
                        cancelObj_.setVisible(true);
                        // The builder reports a completed placement through onClose and an
                        // abandoned one through onCancel.
                        towerBuilderId_ = towerMgrRef_.createTowerBuilder(
                            type_, cost_, onClose, onCancel);
                        fadedType_ = true;
                    }
                    else
                    {
                        CurrClickedBtn = null;
                        btnObj_.setGraphic(canBuild_ ? upGfx_ : disabledGfx_);
                        chipObj_.setVisible(false);
                        cancelObj_.setVisible(false);
                        towerMgrRef_.clearTowerBuilder(towerBuilderId_);
                        towerBuilderId_ = null;
                        fadedType_ = false;
                    }
                    // Reapplies alpha so the fadedType_ change shows on the icon.
                    setAlpha(alpha_);
                    if (playSound)
                    {
                        SoundObj click = GameMgr.GetButtonClickSnd();
                        SoundMgr.Instance.playSound(click, 100);
                    }
                }
            }
            else
            {
                UiMgr uiMgr = GameMgr.Instance.getUiMgr();
                uiMgr.displayLogMsg("Cannot install yet", MsgType.ERROR);

                if(playSound)
                {
                    SoundObj errSound = GameMgr.GetErrorSnd();
                    SoundMgr.Instance.playSound(errSound, 100);
                }
            }
        }
    }

    //------------------------------------------------------------------------
    private void onClose()
    {
        // Ignored unless this button is selected, so a callback arriving after deselection does
        // nothing.
        if (clicked_)
        {
            if (type_ == TowerType.DECOY_TOWER)
            {
                // Each placed decoy makes the next one 15 dearer.
                cost_ += DECOY_COST_INCREMENT;
                updateMineralCost();
            }

            unclick();
            // A cooldown starts only after a completed placement and only for positive durations;
            // cancelling leaves the button ready.
            if (cooldown_ > 0f)
            {
                onCooldown_ = true;
                recastTimer_.setVisible(true);
                btnObj_.setGraphic(disabledGfx_);
            }
        }
    }

    //------------------------------------------------------------------------
    private void onCancel()
    {
        if (clicked_)
        {
            unclick();
        }
    }

    //------------------------------------------------------------------------
    private void unclick()
    {
        clicked_ = false;
        // Clears the shared selection only if it still points here, so another button's selection
        // is left untouched.
        if (CurrClickedBtn == this) CurrClickedBtn = null;
        btnObj_.setGraphic(canBuild_ ? upGfx_ : disabledGfx_);
        cancelObj_.setVisible(false);
        chipObj_.setVisible(false);
        fadedType_ = false;
        setAlpha(alpha_);
        // The builder is cleared at most once; the null check covers paths where onClick already
        // released it.
        if (towerBuilderId_ != null)
        {
            towerMgrRef_.clearTowerBuilder(towerBuilderId_);
            towerBuilderId_ = null;
        }
    }

    //------------------------------------------------------------------------
    private void onHover()
    {

        // hover_ makes the graphic swap run only on entry rather than on every hovered frame. It
        // is recorded even while locked or on cooldown, so the later hover-out check stays
        // consistent.
        if (!onCooldown_ && !locked_ && !hover_)
        {
            if(clicked_)
            {
                btnObj_.setGraphic(downHoverGfx_);
                cancelObj_.setVisible(true);
                fadedType_ = true;
            }
            else
            {
                btnObj_.setGraphic(upHoverGfx_);
                cancelObj_.setVisible(false);
                fadedType_ = false;
            }
            setAlpha(alpha_);
        }
        hover_ = true;
    }

    //------------------------------------------------------------------------
    private void onHoverOut()
    {
        // Mirrors onHover: runs only on the transition out, restoring the unhovered graphic for
        // the current selection.
        if (!onCooldown_ && !locked_ && hover_)
        {
            if (clicked_)
            {
                btnObj_.setGraphic(canBuild_ ? downGfx_ : disabledGfx_);
                cancelObj_.setVisible(true);
                fadedType_ = true;
            }
            else
            {
                btnObj_.setGraphic(canBuild_ ? upGfx_ : disabledGfx_);
                cancelObj_.setVisible(false);
                fadedType_ = false;
            }
            setAlpha(alpha_);
        }
        hover_ = false;
    }

    //------------------------------------------------------------------------
    public override void free()
    {
        base.free();
        clicked_ = false;
        interObj_.free();
        // clicked_ is already false and the id field is nulled before clearTowerBuilder runs, so
        // any onClose or onCancel callback fired during clearing finds nothing to undo.
        if (towerBuilderId_ != null)
        {
            TowerBuilderId tBid = towerBuilderId_;
            towerBuilderId_ = null;
            towerMgrRef_.clearTowerBuilder(tBid);
            towerMgrRef_ = null;
        }
        btnObj_.free();
        typeObj_.free();
        chipObj_.free();
        recastTimer_.free();
        cancelObj_.free();
        shortcutObj_.free();
        upGfx_.free();
        downGfx_.free();
        upHoverGfx_.free();
        downHoverGfx_.free();
        disabledGfx_.free();
        lockGfx_.free();
        type_ = null;
        // Releases the shared selection if it still points at this button.
        if (CurrClickedBtn == this) CurrClickedBtn = null;
    }
}
} // namespace Game

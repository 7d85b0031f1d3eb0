using System.Collections.Generic;
using Gfx;
using Math;
using Scene;
using UnityEngine;
using Util;

namespace Game
{
    /// <summary>
    /// Popup beside a creature button telling what the creature is: its name, stats and what it
    /// does, laid out as a tower's info window. It fades in, turns see-through while something is
    /// dragged over it, and after close() fades out; update() then returns false.
    /// </summary>
    public class CreatureInfoWindow : IUIUpdatedObjectConditional
    {
        private static readonly float MIN_LABEL_WIDTH = 40f;
        private static readonly float VALUE_WIDTH = 60f;
        private static readonly float MIN_DESCRIPTION_WIDTH = 125f;

        private GraphicSceneObject wndObj_;
        private SceneType sceneType_;
        private AABBox wndBounds_;
        private bool open_;
        private bool fakeHovering_;
        private float alpha_;

        /// <summary>
        /// The combat overlay's window for a creature button: the type's name and description.
        /// </summary>
        public CreatureInfoWindow(CreatureButton creatureBtn, AABBox displayBounds)
            : this(GetDescriptions(creatureBtn.getCreatureType()), SceneType.OVERLAY, creatureBtn.getBounds(), displayBounds)
        {
        }

        public CreatureInfoWindow(List<Description> descriptions, SceneType sceneType, AABBox anchorBounds, AABBox displayBounds)
        {
            sceneType_ = sceneType;

            // Column widths as in a tower window: the widest label, at least 40, beside a 60-unit
            // value column; a free text line widens it to 125, and the name is never cut.
            float labelWidth = MIN_LABEL_WIDTH;
            float width = 0f;
            foreach (Description desc in descriptions)
            {
                DescriptionType type = desc.getType();
                if (type == DescriptionType.DESCRIPTION)
                {
                    width = Mathf.Max(width, MIN_DESCRIPTION_WIDTH);
                }
                else if (type == DescriptionType.NAME)
                {
                    AABBox nameBounds = new AABBox();
                    Text nameTxt = UiMgr.CreateNameText(desc.getDescription(), desc.getColor(), ref nameBounds);
                    nameTxt.free();
                    width = Mathf.Max(width, nameBounds.width_);
                }
                else
                {
                    labelWidth = Mathf.Max(labelWidth, type.getLabelWidth());
                }
            }
            width = Mathf.Max(width, labelWidth + VALUE_WIDTH);

            AABBox descBounds;
            Graphic descGfx = UiMgr.CreateDescriptionGfx(descriptions, labelWidth, width - labelWidth, out descBounds);

            Vector2 anchor = new Vector2();
            wndBounds_ = new AABBox();
            WindowUtil.GetWindowBounds(anchorBounds, descBounds.width_, descBounds.height_, displayBounds, WindowPositions.VERTICAL, ref anchor, ref wndBounds_);
            VectorArt wndArt = WindowUtil.CreateAnchoredWindowBgArt(anchor, wndBounds_);

            Vector2 descPos = new Vector2(wndBounds_.l_ - descBounds.l_ + WindowUtil.BORDER, wndBounds_.t_ - descBounds.t_ + WindowUtil.TOP_BORDER);
            descGfx.moveTo(descPos);

            Graphic wndGfx = new Graphic(wndArt, descGfx);
            wndObj_ = new GraphicSceneObject(wndGfx, sceneType, ZGroup.OVERLAY);
            SceneMgr.Instance.addSceneObject(wndObj_);
            wndGfx.free();
            wndArt.free();
            descGfx.free();

            open_ = true;
            fakeHovering_ = false;
            alpha_ = 0f;
            wndObj_.setAlpha(0f);
        }

        private static List<Description> GetDescriptions(CreatureType type)
        {
            List<Description> descriptions = new List<Description>();
            descriptions.Add(new Description(DescriptionType.NAME, type.getDescName(), type.getDescColor()));
            descriptions.Add(new Description(DescriptionType.DESCRIPTION, type.getDescription()));
            return descriptions;
        }

        /// <summary>
        /// Alpha moves towards full while open, or towards HOVER_ALPHA on frames with a fake hover,
        /// at the fade-in rate; after close() it falls at the fade-out rate.
        /// </summary>
        public bool update(float elapsedTime)
        {
            if (open_)
            {
                float target = fakeHovering_ ? WindowUtil.HOVER_ALPHA : 1f;
                float step = elapsedTime / WindowUtil.FADE_IN_TIME;
                alpha_ = alpha_ < target ? Mathf.Min(target, alpha_ + step) : Mathf.Max(target, alpha_ - step);
            }
            else
            {
                alpha_ -= elapsedTime / WindowUtil.FADE_OUT_TIME;
            }
            wndObj_.setAlpha(alpha_);
            // Cleared every frame, so the hover must be faked again on each one.
            fakeHovering_ = false;
            return open_ || alpha_ > 0f;
        }

        public void close()
        {
            open_ = false;
        }

        /// <summary>
        /// Tests the screen position in each viewport of the window's scene.
        /// </summary>
        public void fakeHover(Vector2 pos)
        {
            foreach (ViewportType vpType in sceneType_.getViewportTypes())
            {
                if (wndBounds_.containsPos(SceneMgr.Instance.toViewportSpace(pos, vpType)))
                {
                    fakeHovering_ = true;
                    return;
                }
            }
        }

        public void free()
        {
            wndObj_.free();
        }
    }
}

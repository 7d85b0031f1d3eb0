/*
 * Shows a graphic in the overlay layer and moves it by its velocity on each update. It also sets
 * its alpha from a fixed three-point curve, sampled by the fraction of the 1.5 s lifetime used so
 * far. The caller keeps calling update while it returns true, then calls free to release the scene
 * object.
 */
using Gfx;
using Limbo;
using Math;
using Scene;
using UnityEngine;
using Util;

namespace Game
{
	public class GraphicFader : IUpdatedObjectConditional, IFreeable
	{
		private Vector2 spd_;
		private Vector2 dist_;
		private float gravity_;
		private float currTime_;
		private GraphicSceneObject gfxObj_;

		private static readonly float LIFE_TIME = 1.5f;
		/// <summary>
		/// One curve shared by every fader; update samples it at currTime_ / LIFE_TIME, which runs
		/// from 0 towards 1.
		/// </summary>
		private static readonly CustomTweener FADE_CURVE = CreateFadeCurve();

		public GraphicFader(Graphic graphic, SceneType sceneType) : this(graphic, sceneType, 20.0f)
		{
		}

		public GraphicFader(Graphic graphic, SceneType sceneType, float speed)
		{
			gfxObj_ = new GraphicSceneObject(graphic, sceneType, ZGroup.OVERLAY);
			SceneMgr.Instance.addSceneObject(gfxObj_);
			gfxObj_.setAlpha(FADE_CURVE.getValue(0.0f));
			spd_ = new Vector2(0.0f, -speed);
			dist_ = new Vector2();
			gravity_ = 0.0f;
			currTime_ = 0.0f;
		}

		public GraphicFader(Graphic graphic, SceneType sceneType, float initialSpd, float gravity)
		{
			gfxObj_ = new GraphicSceneObject(graphic, sceneType, ZGroup.OVERLAY);
			SceneMgr.Instance.addSceneObject(gfxObj_);
			gfxObj_.setAlpha(FADE_CURVE.getValue(0.0f));
			dist_ = new Vector2();
			// Starts straight along -y, turned by a random amount between -45 and 45; gravity is
			// stored negated and added to spd_.y on each update.
			spd_ = Vector2Util.RotateCopy(new Vector2(0.0f, -initialSpd), RandomMgr.Instance.gen_.randFloatBetween(-45.0f, 45.0f));
			gravity_ = -gravity;
			currTime_ = 0.0f;
		}

		public bool update(float elapsedTime)
		{
			currTime_ += elapsedTime;
			spd_.y += gravity_ * elapsedTime;
			// dist_ is this frame's displacement, not a running total; e.g. spd_ (0, -20) over 0.1
			// s moves the graphic by (0, -2).
			dist_.x = spd_.x * elapsedTime;
			dist_.y = spd_.y * elapsedTime;
			gfxObj_.move(dist_);
			
			float alpha = FADE_CURVE.getValue(currTime_ / LIFE_TIME);
			gfxObj_.setAlpha(alpha);

			return currTime_ < LIFE_TIME;
		}

		public void free()
		{
			gfxObj_.free();
		}

		private static CustomTweener CreateFadeCurve()
		{
			Vector2 p0 = new Vector2(0.0f, 0.0f);
			Vector2 p1 = new Vector2(0.25f, 1.0f);
			Vector2 p2 = new Vector2(1.0f, 0.0f);
			return new CustomTweener(p0, p1, p2);
		}
	}

}

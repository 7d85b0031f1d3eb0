/*
 * Draws a decoy tower as a column of SHAPE_COUNT copies of one lozenge graphic plus a shadow, each
 * copy bobbing vertically on a sine wave with a per-copy phase lag so the column ripples. The
 * static graphics are built lazily, on first use, by either CreateDecoyGfx or the constructor, and
 * are then shared by every instance. The constructor registers the scene objects with SceneMgr,
 * update re-positions and re-sorts them each frame, setAlpha fades them along a falling ramp, move
 * and moveTo shift them, and free releases them. Rotation and shape following are fixed off.
 */
namespace Game {
	using UnityEngine;
	using System.Collections.Generic;

	using Math;
	using Util;
	using Scene;
	using Loading;
	using Gfx;
	
	public class TowerShapeDecoy : TowerShape {
		private static readonly float DECOY_SWAY_RANGE = TowerShape.SWAY_RANGE * 1.5f;

		private static Graphic DECOY_GFX;
		private static Graphic TAIL_GFX;
		private static Graphic SHADOW_GFX;

		private static readonly int SHAPE_COUNT = 5;
		/// <summary>
		/// Worked value: with 5 shapes this is -(2π/20) ≈ -0.314 rad, so each later copy lags the
		/// one above it.
		/// </summary>
		private static readonly float SHAPE_DELAY = -(Mathf.PI * 2  / ( 4 * SHAPE_COUNT)); // a quarter of a sway cycle, split into SHAPE_COUNT

		private static readonly float GFX_MAX_ALPHA = 0.75f;
		/// <summary>
		/// Static initializers run in textual order, so SHAPE_COUNT is already set when this runs.
		/// With 5 shapes the product is 0.96·0.92·0.88·0.84·0.80 ≈ 0.522, giving a shadow
		/// multiplier of about 0.478.
		/// </summary>
		private static readonly float SHADOW_ALPHA_MULT = GetAlphaMult();

		private List<GraphicSceneObject> shapeObjs_ = new List<GraphicSceneObject>();
		private GraphicSceneObject shadowObj_;
		
		private Vector2 pos_;
		private Vector2 offset_;
		private ZGroup zGroup_;
		private ZGroup shadowZOffset_;

		private float currTime_;


		private float alpha_;



		// alpha affects all shapes, but so that the top one is much brihter than others
		private static float GetAlphaMult() {
			float mult = 1;

			for (int i = 1; i <= SHAPE_COUNT; i++) {
				mult *= 1 - ( i * 0.2f / SHAPE_COUNT);
			}

			float alpha = 1 - mult;

			return alpha;
		}


		/// <summary>
		/// Builds a static preview with each copy frozen at a fixed sine phase, starting at π/6,
		/// rather than animated.
		/// </summary>
		public static Graphic CreateDecoyGfx(Color color) {
			if (DECOY_GFX == null) {

				float shapeRadius = TowerShape.GetShapeRadius (0);
				List<Vector2> shapePoints = TowerShapeVectorType.LOSANGE.shapeConfig_.getPoints(shapeRadius * 0.9f);

				DECOY_GFX = new TiledGraphic (shapePoints, TiledGraphic.LOW_RES_FAKE_AA_MATERIAL, TowerShape.LINE_WIDTH, color);
				TAIL_GFX = (Graphic) DECOY_GFX.Clone ();
				SHADOW_GFX = (Graphic) DECOY_GFX.Clone ();
			}
			

			Vector2 offset = Vector2Util.ZERO;
			GraphicAssembly assembly = new GraphicAssembly ();
			
			for (int i = 0; i < SHAPE_COUNT; i++) {
				
				// Alpha falls linearly from the top copy: 0.75, 0.6, 0.45, 0.3, 0.15 for i = 0..4.
				float alpha = (1 - (float) i / SHAPE_COUNT) * GFX_MAX_ALPHA;
				float sinTime = (Mathf.PI / 6) + i * SHAPE_DELAY;
				
				offset.y = Mathf.Sin(sinTime) * DECOY_SWAY_RANGE;
				// cant test gfx in prefab page, too difficult to know how each shape's gfx will look
				// just base this off of original gfx
				if (i == 0) {
					DECOY_GFX.moveTo (offset);
					DECOY_GFX.setAlpha (alpha);
					assembly.addGraphic (DECOY_GFX);
				} else {
					TAIL_GFX.moveTo (offset);
					TAIL_GFX.setAlpha (alpha);
					assembly.addGraphic (TAIL_GFX);
				}
			
			}

			// TAIL_GFX is left at full alpha once the preview has been built.
			TAIL_GFX.setAlpha (1);
			
			return assembly;
		}


		public static TowerShapeDecoy CreateDecoyShape (Vector2 pos, int lvl, Color color, ZGroup zgroup) {
			return new TowerShapeDecoy (pos, lvl, color, zgroup);
		}
		

		public TowerShapeDecoy(Vector2 pos, int lvl, Color color, ZGroup zGroup) {
			pos_ = pos;
			zGroup_ = zGroup;

			if (DECOY_GFX == null) {
				
				float shapeRadius = TowerShape.GetShapeRadius (0);
				List<Vector2> shapePoints = TowerShapeVectorType.LOSANGE.shapeConfig_.getPoints(shapeRadius * 0.9f);
				
				DECOY_GFX = new TiledGraphic (shapePoints, TiledGraphic.LOW_RES_FAKE_AA_MATERIAL, TowerShape.LINE_WIDTH, color);
				TAIL_GFX = (Graphic) DECOY_GFX.Clone ();
				SHADOW_GFX = (Graphic) DECOY_GFX.Clone ();
			}


			offset_.x = pos_.x;

			for (int i = 0; i < SHAPE_COUNT; i++) {

				float sinTime = i * SHAPE_DELAY;
				
				// The offset lies between -2·DECOY_SWAY_RANGE and 0, so copies hang at or below
				// the base; copy 0 starts at exactly -DECOY_SWAY_RANGE.
				offset_.y = -DECOY_SWAY_RANGE + Mathf.Sin(sinTime) * DECOY_SWAY_RANGE;
				// Z is taken from the relative offset before pos_.y is added, so a copy that hangs
				// lower gets a larger z.
				float z = pos_.y - offset_.y;
				offset_.y += pos_.y;
				// cant test gfx in prefab page, too difficult to know how each shape's gfx will look
				// just base this off of original gfx
				GraphicSceneObject gObj = new GraphicSceneObject (i == 0 ? DECOY_GFX : TAIL_GFX, SceneType.COMBAT, offset_, zGroup_, z);
				SceneMgr.Instance.addSceneObject (gObj);
				shapeObjs_.Add (gObj);
				
			}

			// The shadow never sways; it stays at the base position in the tower-shadow z group.
			shadowObj_ = new GraphicSceneObject (SHADOW_GFX, SceneType.COMBAT, pos_, ZGroup.TOWERS_SHADOW, pos.y);
			SceneMgr.Instance.addSceneObject (shadowObj_);
			
			currTime_ = 0;
			// Must come last, because setAlpha touches shadowObj_ and every entry of shapeObjs_.
			setAlpha (1);
		}




		/// <summary>
		/// Clones each scene object and registers the clones, so the copy appears in the scene
		/// separately from the original; the plain fields are copied by value.
		/// </summary>
		private TowerShapeDecoy( TowerShapeDecoy o ) {
			// Shadow
			shadowObj_ = o.shadowObj_.Clone() as GraphicSceneObject;
			SceneMgr.Instance.addSceneObject (shadowObj_);

			// Shape objs
			int shapeObjsCount = o.shapeObjs_.Count;
			for (int i = 0; i < shapeObjsCount; i++) {
				GraphicSceneObject gObj = o.shapeObjs_[i];
				gObj = gObj.Clone() as GraphicSceneObject;
				SceneMgr.Instance.addSceneObject ( gObj );
				shapeObjs_.Add (gObj);
			}

			pos_ = o.pos_;
			offset_ = o.offset_;
			zGroup_ = o.zGroup_;
			shadowZOffset_ = o.shadowZOffset_;
			currTime_ = o.currTime_;
			alpha_ = o.alpha_;
		}


		public override void setRotate(bool rotate) {
			// no rotation for this shape
		}


		public override bool getRotate() {
			return false;
		}
		
		
		public override void setFollowShape(bool follow) {
			// no following here
		}
		
		
		public override bool getFollowShape() {
			return false;
		}
		
		public override float getAlpha () {
			return alpha_;
		}
		
		
		public override void setAlpha(float alpha) {
			alpha_ = alpha;

			// Only the upper bound is clamped; values below 1 pass through unchanged.
			if (alpha_ > 1) {
				alpha_ = 1;
			}

			float shadowAlpha = alpha_ * SHADOW_ALPHA_MULT;
			float gfxAlpha = alpha_ * GFX_MAX_ALPHA;

			shadowObj_.setAlpha(shadowAlpha);

			
			int SHAPE_OBJS_LENGTH = shapeObjs_.Count;
			for (int i = 0; i < SHAPE_COUNT; i++) {

				// At alpha 1 the copies get 0.75 down to 0.15, as in CreateDecoyGfx, and the
				// shadow gets about 0.478.
				alpha = (1 - (float) i / SHAPE_COUNT) * gfxAlpha;

				GraphicSceneObject shape = shapeObjs_[i];
				shape.setAlpha(alpha);
				
			}

		}

		
		public override void update(float elapsedTime) {
			currTime_ += elapsedTime;
			
			offset_.x = pos_.x;
			
			for (int i = 0; i < SHAPE_COUNT; i++) {
				GraphicSceneObject shape = shapeObjs_[i];
				// The phase advances with currTime_ times SHAPE_SPEED; each copy keeps its fixed
				// SHAPE_DELAY lag behind the one above.
				float sinTime = currTime_ * SHAPE_SPEED + i * SHAPE_DELAY;
				
				offset_.y = -DECOY_SWAY_RANGE + Mathf.Sin(sinTime) * DECOY_SWAY_RANGE;
				int z = Mathf.FloorToInt(pos_.y - offset_.y);
				offset_.y += pos_.y;
				
				shape.moveTo(offset_);
				shape.setZIndex(z);
			}

		}
		
		
		/// <summary>
		/// The decoy has no path: any distance maps to the center, and its length is reported as 1.
		/// </summary>
		public override Vector2 getPosOnShape(float dist) {
			return pos_;
		}
		
		
		public override float getShapeLength() {
			return 1;
		}
		

		public override bool isAtLowPoint() {
			return false;
		}
		
		
		/// <summary>
		/// Shifts the base and every object by the same delta without recomputing sway; the next
		/// update re-derives the sway from the new pos_.
		/// </summary>
		public override void move(Vector2 dist) {
			pos_.x += dist.x;
			pos_.y += dist.y;
			int z;
			
			int SHAPE_OBJS_LENGTH = shapeObjs_.Count;
			for (int i = 0; i < SHAPE_OBJS_LENGTH; i ++) {
				GraphicSceneObject shape = shapeObjs_[i];
				offset_ = shape.getPosition();
				z = Mathf.FloorToInt(offset_.y + dist.y);
				shape.setZIndex(z);
				
				shape.move(dist);
			}
			
			shadowObj_.move(dist);
			shadowObj_.setZIndex( pos_.y );
			
		}
		
		
		public override void moveTo(Vector2 pos) {
			// Converts an absolute target into a delta so move keeps the current sway offsets.
			Vector2 dist = pos - pos_;
			move (dist);
		}
		
		public override Vector2 getPosition() {
			return pos_;
		}


		public override System.Object Clone() {
			TowerShapeDecoy shape = new TowerShapeDecoy (this);

			return shape;
		}


		/// <summary>
		/// Releases the shadow and all shape objects; the shared static graphics stay in place for
		/// later instances.
		/// </summary>
		public override void free() {
			shadowObj_.free ();

			ListUtil.ClearAndFree (shapeObjs_);
		}

	}

}

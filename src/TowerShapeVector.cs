/*
 * Builds a tower's outline from a shape config's points, registers an outline and a shadow as
 * scene objects, and animates them on every update by bobbing them up and down or spinning them.
 * The constructors precompute the direction and length of each edge so that getPosOnShape can walk
 * a distance around the outline and return the matching world point. That point follows the same
 * sway or rotation as the drawn shape. Two static caches let towers with the same type, level and
 * colour share graphics. TowerShapeVectorConfig is the abstract source of points and carries miter
 * and caps flags.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Gfx;
using Scene;
using Math;
using Util;
using Glitch;

namespace Game
{
    /// <summary>
    /// Vector based shape graphic for towers.
    /// </summary>
    public class TowerShapeVector : TowerShape
    {
        /// <summary>
        /// Returns a clone of the cached outline for this type and colour, so callers do not hold
        /// the cached instance. The key has no level term, so with type.val_ 2 it is 2 *
        /// Int32.MaxValue + ARGB. That equals the level-0 key of the level constructor, so both
        /// paths share entries at level 0.
        /// </summary>
        public static Graphic CreateShapeGraphic (TowerShapeVectorType type, Color color)
        {  
            double key = type.val_ * TYPE_SHIFT + color.ToARGB();
            
            Graphic graphic;
            
            // Dictionary.Add throws on a duplicate key, so the key is checked first and Add runs
            // only on a miss.
            if (ExistingShapes.ContainsKey(key)) {
                graphic = ExistingShapes[key];
                graphic = graphic.Clone() as Graphic;
            }
            else {
                
                // The cached outline is always built at the level-0 radius, whatever the caller
                // later does with it.
                float radius = TowerShape.GetShapeRadius(0);
                List<Vector2> points = type.shapeConfig_.getPoints(radius);
                
                graphic = new TiledGraphic(
                    points,
                    TiledGraphic.FAKE_AA_MATERIAL, TowerShape.LINE_WIDTH, color);
                    
                ExistingShapes.Add(key, graphic);
                
                // The shadow is a recoloured clone of the shared tower blur, not the outline, and
                // is stored under the same key as the outline.
                Graphic shadow = TowerMgr.TowerBlur.Clone() as Graphic;
                shadow.setColor(color);
                ExistingShadows.Add(key, shadow);
                
                graphic = graphic.Clone() as Graphic;
            }
            
            return graphic;
        }

        /// <summary>
        /// Builds uncached graphics at an explicit scale and width, leaves type_ null, and always
        /// starts with followShape on and rotate off. Its shadow is the outline itself drawn at 20%
        /// colour alpha.
        /// </summary>
        public TowerShapeVector (Vector2 pos, TowerShapeVectorType type, float scale, float width, Color color, SceneType sType)
        {
            type_ = null;
            pos_.x = pos.x;
            pos_.y = pos.y;
            
            points_ = type.shapeConfig_.getPoints(scale);
            
            // Shape length
            shapeLength_ = 0;
            // Edge i runs from point i to point (i + 1) % count, so the last edge closes the
            // polygon back to point 0. For example, a square of side 2 gives four lengths of 2 and
            // shapeLength_ 8. If two points coincide, Unity's Normalize leaves a zero direction.
            int count = points_.Count;
            for (int i = 0; i < count; ++i)
            {
                Vector2 p0 = points_[i];
                Vector2 p1 = points_[(i + 1) % count];
                
                Vector2 diff = p1 - p0;
                float dist = diff.magnitude;
                diff.Normalize();
                
                dirs_.Add(diff);
                dists_.Add(dist);
                
                shapeLength_ += dist;
            }
            
            TiledGraphic shape = new TiledGraphic(points_, TiledGraphic.FAKE_AA_MATERIAL, width, color);
            VectorArt shadow = new VectorArt(points_, true, ColorUtil.CreateColor(color, 0.2f), width);
            
            // Passing pos.y as the z index sorts towers within their group by vertical position.
            shapeObj_ = new GraphicSceneObject (shape, sType, pos_, ZGroup.TOWERS, pos.y);
            shadowObj_ = new GraphicSceneObject (shadow, sType, pos_, ZGroup.TOWERS_SHADOW, pos.y);
            
            SceneMgr.Instance.addSceneObject(shapeObj_);
            SceneMgr.Instance.addSceneObject(shadowObj_);
            shape.free();
            shadow.free();
            
            // The shadow sits at the base position and the outline is raised by SHAPE_OFFSET.y.
            // The x offset is added only once update runs.
            offset_ = pos_;
            
            shadowObj_.moveTo(offset_);
            offset_.y += TowerShape.SHAPE_OFFSET.y;
            shapeObj_.moveTo(offset_);
            
            currTime_ = 0;
            followShape_ = true;
            rotate_ = false;
        }
        
        /// <summary>
        /// Passes a null z group, so the full constructor falls back to ZGroup.TOWERS.
        /// </summary>
        internal TowerShapeVector(Vector2 pos, TowerShapeVectorType type, int lvl, Color color, 
                                    bool followShape, bool rotate)
            : this(pos, type, lvl, color, followShape, rotate, null)
        {   
        }
        
        /// <summary>
        /// Sizes the shape from the tower level and reuses cached graphics for the same type, level
        /// and colour. The cached instance itself, not a clone, goes to the scene object, so every
        /// tower with that key shares one graphic.
        /// </summary>
        internal TowerShapeVector(Vector2 pos, TowerShapeVectorType type, int lvl, Color color, 
                                    bool followShape, bool rotate, ZGroup zOffset)
        {   
            type_ = type;
            pos_ = pos;
            followShape_ = followShape;
            rotate_ = rotate;
            
            if (zOffset == null) {
                zOffset = ZGroup.TOWERS;
            }
            zOffset_ = zOffset;
            
            float radius = TowerShape.GetShapeRadius(lvl);
                        
            points_ = type.shapeConfig_.getPoints(radius);
            
            // Shape length //
            shapeLength_ = 0;
            int count = points_.Count;
            for (int i = 0; i < count; ++i)
            {
                Vector2 p0 = points_[i];
                Vector2 p1 = points_[(i + 1) % count];
                
                Vector2 diff = p1 - p0;
                float dist = diff.magnitude;
                diff.Normalize();
                
                dirs_.Add(diff);
                dists_.Add(dist);
                
                shapeLength_ += dist;
            }
            
            Graphic graphic, shadowGraphic;
            // LVL_SHIFT is TYPE_SHIFT times TowerShapeVectorType.SIZE.val_, so each level step
            // moves the key past the whole range of type values. For example, type 1 at level 2
            // gives 1 * M + 2 * M * SIZE + ARGB, where M is Int32.MaxValue.
            double key = type.val_ * TYPE_SHIFT + lvl * LVL_SHIFT + color.ToARGB();
            
            if (ExistingShapes.ContainsKey(key)) {
                graphic = ExistingShapes[key];
                // Both branches add a shadow whenever they add a shape, so a hit in ExistingShapes
                // relies on ExistingShadows having the same key, or the indexer throws.
                shadowGraphic = ExistingShadows[key];
            }
            else {
            
                graphic = new TiledGraphic(
                    points_, 
                    TiledGraphic.FAKE_AA_MATERIAL, TowerShape.LINE_WIDTH, color);
                    
                ExistingShapes.Add(key, graphic);
                
                shadowGraphic = TowerMgr.TowerBlur.Clone() as Graphic;
                shadowGraphic.setColor(color);
                ExistingShadows.Add(key, shadowGraphic);
            }
            
            shapeObj_ = new GraphicSceneObject (graphic, SceneType.COMBAT, pos_, zOffset_, pos_.y);
            SceneMgr.Instance.addSceneObject(shapeObj_);
            
            shadowObj_ = new GraphicSceneObject (shadowGraphic, SceneType.COMBAT, pos_, ZGroup.TOWERS_SHADOW, pos_.y);
            SceneMgr.Instance.addSceneObject(shadowObj_);
            
            offset_ = pos_;
            
            shadowObj_.moveTo(offset_);
            offset_.y += TowerShape.SHAPE_OFFSET.y;
            shapeObj_.moveTo(offset_);
            
            currTime_ = 0;
            prevHeight_ = 0;
            atLowPoint_ = false;
            // Starts fully opaque, which also puts the shadow at 0.65.
            setAlpha(1f);
        }
        
        /// <summary>
        /// Copies the list contents into this instance's own lists and clones both scene objects.
        /// The clones are registered with the scene, so a copy is drawn separately and must be
        /// freed on its own.
        /// </summary>
        private TowerShapeVector(TowerShapeVector o)
        {
           type_ = o.type_;
           
           pos_.x = o.pos_.x;
           pos_.y = o.pos_.y;
           
           offset_.x = o.offset_.x;
           offset_.y = o.offset_.y;
           
           zOffset_ = o.zOffset_;
           
           shapeObj_ = o.shapeObj_.Clone() as GraphicSceneObject;
           shadowObj_ = o.shadowObj_.Clone() as GraphicSceneObject;
           
           SceneMgr.Instance.addSceneObject(shapeObj_);
           SceneMgr.Instance.addSceneObject(shadowObj_);
           
           points_.AddRange(o.points_);
           dirs_.AddRange(o.dirs_);
           dists_.AddRange(o.dists_);
           
           shapeLength_ = o.shapeLength_;

           currTime_ = o.currTime_;
           prevHeight_ = o.prevHeight_;
           atLowPoint_ = o.atLowPoint_;
           alpha_ = o.alpha_;
           
           followShape_ = o.followShape_;
           rotate_ = o.rotate_;
        }
        
        /// <summary>
        /// Resets the clock and both orientations, so switching mode starts upright and at sway
        /// phase zero.
        /// </summary>
        public override void setRotate(bool rotate) 
        {
            rotate_ = rotate;
            currTime_ = 0;
            
            shadowObj_.setOrientation(0);
            shapeObj_.setOrientation(0);
        }
        
        public override bool getRotate() 
        {
            return rotate_;
        }

        public override bool getFollowShape()
        {
            return followShape_;
        }
        
        public override void setFollowShape(bool follow)
        {
            followShape_ = follow;
        }
        
        /// <summary>
        /// Shifts by a delta and then sets the z index from the new y, so draw order keeps tracking
        /// vertical position.
        /// </summary>
        public override void move (Vector2 dist)
        {   
            pos_ += dist;
            
            shapeObj_.move(dist);
            shadowObj_.move(dist);
            shadowObj_.setZIndex(pos_.y);
            shapeObj_.setZIndex(pos_.y);
        }
        
        /// <summary>
        /// Turned into a relative move so that move stays the only place that updates the position
        /// and z index.
        /// </summary>
        public override void moveTo (Vector2 pos)
        {   
            Vector2 diff = pos - pos_;
            move(diff);
        }
        
        public override Vector2 getPosition ()
        {
            return pos_;
        }
        
        public override float getAlpha ()
        {
            return alpha_;
        }
        
        /// <summary>
        /// Only values above 1 are clamped. The shadow is drawn at 65% of the shape, so alpha 0.5
        /// gives a shadow alpha of 0.325.
        /// </summary>
        public override void setAlpha (float alpha)
        {
            alpha_ = alpha;
            
            if (alpha_ > 1f) {
                alpha_ = 1f;
            }
            
            shapeObj_.setAlpha(alpha_);
            shadowObj_.setAlpha(alpha_ * 0.65f);
        }

        /// <summary>
        /// Advances the shared clock that getPosOnShape also reads, so positions along the outline
        /// match what was last drawn.
        /// </summary>
        public override void update (float elapsedTime)
        {   
            currTime_ += elapsedTime;
            
            if (rotate_) {
                
                // The angle is in degrees: 0.25 * 360 is 90 degrees per second, or one full turn
                // every 4 seconds.
                float r = currTime_ * ROTATE_SPD * 360f;

                offset_.x = pos_.x + TowerShape.SHAPE_OFFSET.x;
                offset_.y = pos_.y;

                shadowObj_.moveTo(offset_);
                shadowObj_.setOrientation(r);

                offset_.y += TowerShape.SHAPE_OFFSET.y;
                shapeObj_.moveTo(offset_);
                shapeObj_.setOrientation(r);
            }
            else {
                
                // Only the outline bobs by h. The shadow stays at the base position.
                float h = Mathf.Sin(currTime_ * TowerShape.SHAPE_SPEED) * TowerShape.SWAY_RANGE;
                
                // This is true only on the single frame when h crosses PUSH_THRESHOLD from below.
                // It is false on every following frame and on downward crossings.
                if (h >= TowerShape.PUSH_THRESHOLD && prevHeight_ < TowerShape.PUSH_THRESHOLD) {
                    atLowPoint_ = true;
                }
                else {
                    atLowPoint_ = false;
                }
                
                prevHeight_ = h;
                
                offset_.x = pos_.x + TowerShape.SHAPE_OFFSET.x;
                offset_.y = pos_.y;

                shadowObj_.moveTo(offset_);

                offset_.y += (TowerShape.SHAPE_OFFSET.y + h);
                shapeObj_.moveTo(offset_);
            }
        }
        
        public override bool isAtLowPoint()
        {
            return atLowPoint_;
        }
        
        public override float getShapeLength()
        {
            return shapeLength_;
        }
        
        /// <summary>
        /// Recomputes h from currTime_ with the same formula update uses, and zeroes it while
        /// rotating, so the point lines up with the drawn outline.
        /// </summary>
        public override Vector2 getPosOnShape(float dist)
        {   
            float h = Mathf.Sin(currTime_ * TowerShape.SHAPE_SPEED) * TowerShape.SWAY_RANGE;
            
            if (rotate_) {
                h = 0;
            }
            
            if (followShape_) {
                
                // The distance wraps around the perimeter. With the side-2 square, a distance of 9
                // wraps to 1 on edge 0. A distance of 5 becomes 1 after subtracting two edges,
                // which lands on edge 2.
                float localDist = dist % shapeLength_;
                
                int index = 0;
                float d = dists_[index];
                while (localDist >= d) {
                    
                    localDist -= d;
                    
                    ++index;
                    d = dists_[index];
                }
                
                Vector2 p = points_[index];
                Vector2 dir = dirs_[index];
                
                Vector2 offsetPos = p + dir * localDist;
                
                // Rotates the local point about the shape centre by the same angle update applies,
                // before adding the world offset.
                if (rotate_) {
                
                    float r = currTime_ * ROTATE_SPD * 360f;
                    offsetPos = Math.Vector2Util.RotateCopy(offsetPos, r);
                }
                
                offsetPos.x += (pos_.x + TowerShape.SHAPE_OFFSET.x);
                offsetPos.y += (pos_.y + TowerShape.SHAPE_OFFSET.y + h);
                
                return offsetPos;
            }
            else {
                
                // When not following the outline, the result is the shape's centre, including the
                // sway.
                Vector2 offsetPos;
                offsetPos.x = pos_.x + TowerShape.SHAPE_OFFSET.x;
                offsetPos.y = pos_.y + TowerShape.SHAPE_OFFSET.y + h;
                
                return offsetPos;
            }
        }

        /// <summary>
        /// The copy gets its own registered scene objects, and the caller owns and must free them.
        /// </summary>
        public override object Clone ()
        {
            TowerShapeVector o = new TowerShapeVector(this);
            return o;
        }
        
        /// <summary>
        /// Frees both scene objects. The cached graphics in the static dictionaries are not touched
        /// here.
        /// </summary>
        public override void free ()
        {
            shapeObj_.free();
            shadowObj_.free();
        }

        /// <summary>
        /// The vertices are in local space around the shape centre. dirs_[i] and dists_[i] describe
        /// the edge from points_[i] to the next point.
        /// </summary>
        private readonly List<Vector2> points_ = new List<Vector2>();
        private readonly List<Vector2> dirs_ = new List<Vector2>();
        private readonly List<float> dists_ = new List<float>();
        private TowerShapeVectorType type_;
        
        private Vector2 pos_;
        private Vector2 offset_;
        private ZGroup zOffset_;
        
        private GraphicSceneObject shapeObj_;
        private GraphicSceneObject shadowObj_;
        
        private float shapeLength_;
        
        private float currTime_;
        private float prevHeight_;
        private bool atLowPoint_;
        private float alpha_;
        private bool followShape_;
        private bool rotate_;
        
        /// <summary>
        /// Keyed by the type/level/colour formula, with each key added once to both dictionaries
        /// together.
        /// </summary>
        private static readonly Dictionary<double, Graphic> ExistingShapes = new Dictionary<double, Graphic>();
        private static readonly Dictionary<double, Graphic> ExistingShadows = new Dictionary<double, Graphic>();
        
        /// <summary>
        /// The key arithmetic is done in double, so products of types and levels with
        /// Int32.MaxValue do not wrap around as int would.
        /// </summary>
        private static readonly double TYPE_SHIFT = Int32.MaxValue; 
        private static readonly double LVL_SHIFT = TYPE_SHIFT * TowerShapeVectorType.SIZE.val_;
        private static readonly float ROTATE_SPD = 0.25f;
    }
    
    /// <summary>
    /// Configuration for vector based shapes.
    /// </summary>
    public abstract class TowerShapeVectorConfig
    {   
        /// <summary>
        /// Returns the outline's vertices scaled to the given radius. The tower code treats them as
        /// a closed polygon.
        /// </summary>
        public abstract List<Vector2> getPoints(float radius); 

        /// <summary>
        /// The initialiser runs for every instance and pre-increments the shared counter, so the
        /// first config gets id 1.
        /// </summary>
        protected int configId_ = ++NextConfigId;
        
        /// <summary>
        /// Only stores the flags, which are exposed through getMiter and getCaps.
        /// </summary>
        public TowerShapeVectorConfig(bool miter, bool caps)
        {
            miter_ = miter;
            caps_ = caps;
        }
        
        public bool getMiter()
        {
            return miter_;
        }

        public bool getCaps()
        {
            return caps_;
        }

        private static int NextConfigId = 0;
        
        internal bool miter_;
        internal bool caps_;
    }
}

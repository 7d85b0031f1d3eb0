/*
 * Turns a saved rectangle string into a rectangular map object. The string holds a box relative to
 * the board centre, and every method that places it on the grid first shifts it by the grid
 * centre. configure builds the collision polygon and the nav-grid weighting, plus an optional path
 * adjustment, on the live grid and on any preview grid. It then creates the filled rectangle and
 * an optional label, queues them for drawing, and optionally adds a ragdoll obstacle, a cloned
 * stat alterer and a click message, keeping the created helpers in the map object's freeables_
 * list. getConfigData reverses configure's offsets to give back the saved string, and the three
 * graphic methods draw previews from the same colour, fill alpha and text.
 */
using System;

using UnityEngine;

using Limbo;
using Scene;
using Gfx;
using Math;
using Nav;
using Loading;
using Util;
using Collision;
using Ragdoll;

namespace Game
{
  // ================================================================================
  //  class MapObjectConfigurationArea
  // ================================================================================
  public class MapObjectConfigurationArea : MapObjectConfiguration
  {
    /// <summary>
    /// Outline and fill colour; configure outlines with a darkened copy of it and swaps BLACK for
    /// GREY in the label.
    /// </summary>
    private Color color_;
    /// <summary>
    /// Alpha passed to CreateColor for the rectangle's fill; the shorter constructors default it to
    /// 0.05.
    /// </summary>
    private float fillAlpha_;
    /// <summary>
    /// An empty string means no label in configure, getOverlayGraphic and getIconGraphic, while
    /// getCursorGraphic tests only for null.
    /// </summary>
    private string txt_;
    /// <summary>
    /// When true, configure adds a ragdoll obstacle, but only if the final bounds overlap the
    /// ragdoll manager's bounds.
    /// </summary>
    private bool ragdoll_;

    /// <summary>
    /// Passed with weightMul_ to NavGridCellObjectShape on both the live and preview grids; the
    /// shorter constructors default to 0 and 1.
    /// </summary>
    private float weight_;      // grid config
    private float weightMul_;   // grid config
    /// <summary>
    /// A path adjustment is created only when this is not exactly 1.0, which is also the default.
    /// </summary>
    private float pathAdjustmentMul_;
    /// <summary>
    /// Template only: configure gives each map object its own clone, bound to that object's shape.
    /// </summary>
    private StatAlterer alterer_;

    /// <summary>
    /// Copied to the map object only when neither null nor empty; the default is "".
    /// </summary>
    private string clickMsg_;

    /// <summary>
    /// Each shorter overload forwards to the full constructor with defaults weight 0, weightMul 1,
    /// pathAdjustmentMul 1, fillAlpha 0.05, no ragdoll, no alterer and an empty click message.
    /// </summary>
    public MapObjectConfigurationArea( Color color, string txt ) :
    this( color, txt, 0.0f, 1.0f, 1.0f, 0.05f, false, null, "" ) { }
    public MapObjectConfigurationArea( Color color, string txt, float weight ) :
    this( color, txt, weight, 1.0f, 1.0f, 0.05f, false, null, "" ) { }
    public MapObjectConfigurationArea( Color color, string txt, float weight, float weightMul ) :
    this( color, txt, weight, weightMul, 1.0f, 0.05f, false, null, "" ) { }
    public MapObjectConfigurationArea( Color color, string txt, float weight, float weightMul, float pathAdjustmentMul ) :
    this( color, txt, weight, weightMul, pathAdjustmentMul, 0.05f, false, null, "" ) { }
    public MapObjectConfigurationArea( Color color, string txt, float weight, float weightMul, float pathAdjustmentMul, float fillAlpha ) :
    this( color, txt, weight, weightMul, pathAdjustmentMul, fillAlpha, false, null, "" ) { }
    public MapObjectConfigurationArea( Color color, string txt, float weight, float weightMul, float pathAdjustmentMul, float fillAlpha, bool ragdoll ) :
    this( color, txt, weight, weightMul, pathAdjustmentMul, fillAlpha, ragdoll, null, "" ) { }
    public MapObjectConfigurationArea( Color color, string txt, float weight, float weightMul, float pathAdjustmentMul, float fillAlpha, bool ragdoll, StatAlterer statAlterer ) :
    this( color, txt, weight, weightMul, pathAdjustmentMul, fillAlpha, ragdoll, statAlterer, "" ) { }
    public MapObjectConfigurationArea( Color color, string txt, float weight, float weightMul, float pathAdjustmentMul, float fillAlpha, bool ragdoll, StatAlterer statAlterer, string clickMsg ) :
    base( MapObjectConfigurationType.AREA )
    {
	  color_ = color;
	  weight_ = weight;
	  txt_ = txt;
	  ragdoll_ = ragdoll;
	  weightMul_ = weightMul;
	  pathAdjustmentMul_ = pathAdjustmentMul;
	  alterer_ = statAlterer;
	  fillAlpha_ = fillAlpha;
	  clickMsg_ = clickMsg;
    }

    /// <summary>
    /// Builds the same offset, 0.999999-scaled polygon as configure, except that the NULL_AREA
    /// erosion in configure is not applied here.
    /// </summary>
    public override CollisionShape getShape( string buildData, NavGrid gridRef )
    {
	  // build area
	  Vector2 fullBoardOffset = gridRef.getCenter();
      // Example: with the grid centre at (100, 50), a saved box spanning x -10..10 ends up
      // spanning x 90..110 after move.
      AABBox bounds = AABBox.FromString( buildData );
	  bounds.move( fullBoardOffset );
	  CollisionPoly shape = new CollisionPoly( bounds );
	  shape.setScale( 0.999999f );

	  return shape;
    }
    
    /// <summary>
    /// Zero, so the drawn rectangle matches the bounds exactly; a positive value would inset each
    /// edge by that amount.
    /// </summary>
    private static readonly float BUFFER = 0.0f;    // for drawing

    public override void configure( MapObject mapObject, string buildData, StatMgr statMgrRef )
    {
      // build area
      Vector2 fullBoardOffset = mapObject.gridRef_.getCenter();
      AABBox bounds = AABBox.FromString( buildData );
	  bounds.move( fullBoardOffset );

      // for nulls, erode it some
      if( mapObject.type_ == MapObjectType.NULL_AREA )
      {
	    // NULL_AREA objects get a collision shape and nav-grid objects built from the box shrunk
	    // by erode(1.5).
	    bounds.erode( 1.5f );
      }
      CollisionPoly shape = new CollisionPoly( bounds );
      shape.setScale( 0.999999f );
      mapObject.shape_ = shape;

      // un-erode
      if( mapObject.type_ == MapObjectType.NULL_AREA )
      {
	    // Restoring the box here means the graphics, label, render check and ragdoll below use the
	    // full rectangle, while shape_ keeps the eroded one.
	    bounds.dialate( 1.5f );
      }

      // create nav grid objects
      NavGridCellObjectShape objShape = new NavGridCellObjectShape( mapObject.gridRef_, shape, weight_, weightMul_ );
	  // Every helper created in configure that must be released with the map object is added to
	  // freeables_, the preview-grid copies included.
	  mapObject.freeables_.Add( objShape );

      // create preview shape, if need be
      if( mapObject.previewRef_ != null )
      {
		NavGridCellObjectShape previewShape = new NavGridCellObjectShape( mapObject.previewRef_, shape, weight_, weightMul_ );
		mapObject.freeables_.Add( previewShape );
      }

	  // path adjustment
	  if( pathAdjustmentMul_ != 1.0f )
	  {
	    // The weight argument is fixed at 0, so only pathAdjustmentMul_ changes path costs here.
	    NavGridCellPathAdjustment navShape = new NavGridCellPathAdjustmentShape( mapObject.gridRef_, shape, 0.0f, pathAdjustmentMul_, false );
		mapObject.freeables_.Add( navShape );

        // create preview shape, if need be
        if( mapObject.previewRef_ != null )
        {
	      NavGridCellPathAdjustment previewShape = new NavGridCellPathAdjustmentShape( mapObject.previewRef_, shape, 0.0f, pathAdjustmentMul_, false );
		  mapObject.freeables_.Add( previewShape );
        }
	  }
            
	  // create gfx
	  bool isTangeable = mapObject.type_.isTangeable();
      // The rectangle uses the dilated bounds, a darkened outline of width 1 and a fill at
      // fillAlpha_; the last GraphicSceneObject argument is 0 for tangible types and 100
      // otherwise.
      Graphic gfx = new VectorArt( bounds.l_ + BUFFER, bounds.r_ - BUFFER, bounds.t_ + BUFFER, bounds.b_ - BUFFER, color_.DarkenedCopy(), 1.0f, color_.CreateColor(fillAlpha_) );
      mapObject.gfxObj_ = new GraphicSceneObject( gfx, SceneType.COMBAT, ZGroup.DEFAULT, isTangeable ? 0 : 100 );
	  gfx.free();

      // create text
      if( txt_ != "" )
      {
        // The label uses the base colour unless that is exactly BLACK, in which case GREY is used.
        Color clr = color_;
        if( color_ == ColorUtil.BLACK )
        {
          clr = ColorUtil.GREY;
        }
	    // The label is upper-cased, drawn at size 10 and offset by UNIT_Y from the rectangle's
	    // centre.
	    Text text = new Text( txt_.ToUpper(), FontMgr.RECKENER, 10, clr, TextAlignment.Center );
        text.moveTo( bounds.center_ + Vector2Util.UNIT_Y );
        // hoverObj_ stays null when there is no label, which is why the render step checks it
        // before queueing.
        mapObject.hoverObj_ = new GraphicSceneObject( text, SceneType.COMBAT, ZGroup.PARTICLES, isTangeable ? 0 : 100 );        
        text.free();
      }

      // queue for render (but only if not off bounds)
      if( mapObject.type_ != MapObjectType.BORDER_OBSTACLE || RagdollMgr.Instance.collidesWithBounds( bounds ) )
      {
        // BORDER_OBSTACLE objects are queued only when their bounds touch the ragdoll bounds,
        // while every other type is always queued; gfxObj_ is set either way.
        SceneMgr.Instance.addSceneObject( mapObject.gfxObj_ );
        if( mapObject.hoverObj_ != null )
        {
	      SceneMgr.Instance.addSceneObject( mapObject.hoverObj_ );
        }
      }

      // create ragdoll
      if( ragdoll_ )
      {
        // Ragdoll obstacles are created only for rectangles that overlap the ragdoll bounds.
        if( RagdollMgr.Instance.collidesWithBounds( bounds ) )
        {
	      RagdollObstacle obstacle = RagdollMgr.Instance.createRagdollObstacle( bounds );
	      mapObject.freeables_.Add( obstacle );
        }
      }

      // stat alterer
      if( alterer_ != null && statMgrRef != null )
      {
        // The clone is bound to shape_, which for NULL_AREA is the eroded polygon, and it is
        // created only when a stat manager is supplied.
        StatAlterer clone = alterer_.Clone() as StatAlterer;
        clone.setShape( mapObject.shape_ );

	    // The clone is registered with the stat manager as well as kept in freeables_.
	    mapObject.freeables_.Add( clone );
        statMgrRef.addStatAlterer( clone );
      }

      // clickable
      if( clickMsg_ != null && clickMsg_ != "" )
      {
        // A null or empty message leaves the map object's existing clickMsg_ untouched.
        mapObject.clickMsg_ = clickMsg_;
      }
    }

    /// <summary>
    /// Reads the rectangle back from the shape, undoing the null-area erosion and the board offset,
    /// so the saved text is the slightly scaled rectangle relative to the board centre.
    /// </summary>
    public override string getConfigData( MapObject mapObject )
    {
      // get bounds from the shape
      AABBox bounds = mapObject.shape_.getBounds();
      // Dilating by the same 1.5 that configure eroded restores the saved size before the board
      // offset is removed.
      if( mapObject.type_ == MapObjectType.NULL_AREA )
      {
        bounds.dialate( 1.5f );
      }
      bounds.move( -mapObject.gridRef_.getCenter() );

      // This string is the same format that AABBox.FromString parses in getShape, configure and
      // getOverlayGraphic.
      string dataStr = bounds.ToString();

      return dataStr;
    }

    /// <summary>
    /// Draws a 10×10 square around pos (r = 5) with an undarkened outline, plus the text in DROID
    /// at size 12, not upper-cased.
    /// </summary>
    public override Graphic getCursorGraphic( Vector2 pos )
    {
	  const float r = 5.0f;
      Graphic gfx = new VectorArt( pos.x - r, pos.x + r, pos.y - r, pos.y + r, color_, 1.0f, color_.CreateColor(fillAlpha_) );
	
      if( txt_ != null )
      {
        Text text = new Text( txt_, FontMgr.DROID, 12, color_, TextAlignment.Center );

        text.moveTo( pos );
        
        Graphic graphic = new Graphic( gfx, text );
        text.free();
        gfx.free();
        return graphic;
      }

      return gfx;
    }

    /// <summary>
    /// The parsed box is not shifted by any grid centre, so the overlay is drawn in board-relative
    /// coordinates.
    /// </summary>
    public override Graphic getOverlayGraphic( string buildData )
    {      
      AABBox bounds = AABBox.FromString( buildData );

      if( txt_ != "" )
      {
	    Graphic gfx = new VectorArt( bounds.l_, bounds.r_, bounds.t_, bounds.b_, color_, 1.0f, color_.CreateColor(fillAlpha_) );
	    {
          Text text = new Text( txt_, FontMgr.DROID, 12, color_, TextAlignment.Center );

          text.moveTo( bounds.center_ );
        
          Graphic graphic = new Graphic( gfx, text );
          text.free();
          gfx.free();

          return graphic;
	    }
      }
      else
      {
	    return new VectorArt( bounds.l_, bounds.r_, bounds.t_, bounds.b_, color_, 1.0f, color_.CreateColor(fillAlpha_) );
      }
    }

    public override Graphic getIconGraphic()
    {
	  // The icon is a fixed 50×50 box centred on the origin, with the label at its centre when
	  // there is text.
	  AABBox bounds = new AABBox( -25.0f, 25.0f, -25.0f, 25.0f );

      if( txt_ != "" )
      {
	    Graphic gfx = new VectorArt( bounds.l_, bounds.r_, bounds.t_, bounds.b_, color_, 1.0f, color_.CreateColor( fillAlpha_ ) );
	    {
          Text text = new Text( txt_, FontMgr.DROID, 12, color_, TextAlignment.Center );
		  text.moveTo( bounds.center_ );

          Graphic graphic = new Graphic( gfx, text );
          text.free();
          gfx.free();
          return graphic;
	    }
      }
      else
      {
	    return new VectorArt( bounds.l_, bounds.r_, bounds.t_, bounds.b_, color_, 1.0f, color_.CreateColor(fillAlpha_) );
      }
    }
  }
}

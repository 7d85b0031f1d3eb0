/*
 * Tower shape blueprint for vector shapes: it stores a shape type, color and two flags. It builds
 * a new TowerShapeVector on each call, or a standalone graphic from type and color alone.
 */
using Gfx;
using Scene;
using UnityEngine;

namespace Game {

public class BlueprintVectorShape : ITowerShapeBlueprint {
	private Color color_;

	private TowerShapeVectorType shapeType_;

	private bool followShape_;
	private bool rotate_;

	/// <summary>
	/// The shorter constructors default followShape to true and rotate to false.
	/// </summary>
	public BlueprintVectorShape(TowerShapeVectorType shapeType, Color color) : this(shapeType, color, true, false) {
	}
	
	public BlueprintVectorShape(TowerShapeVectorType shapeType, Color color, bool followShape) : this(shapeType, color, followShape, false) {
	}

	public BlueprintVectorShape(TowerShapeVectorType shapeType, Color color, bool followShape, bool rotate) {
		shapeType_ = shapeType;
		color_ = color;
		followShape_ = followShape;
		rotate_ = rotate;
	}

	public TowerShape createTowerShape(Vector2 pos, int lvl, ZGroup zOffset) {
		// The caller's level goes between the shape type and the color, and zOffset goes last.
		TowerShape shape = new TowerShapeVector(pos, shapeType_, lvl, color_, followShape_, rotate_, zOffset);
		return shape;
	}

	/// <summary>
	/// The two flags play no part in the standalone graphic.
	/// </summary>
	public Graphic createTowerShapeGfx() {
		Graphic shapeGfx = TowerShapeVector.CreateShapeGraphic(shapeType_, color_);
		return shapeGfx;
	}

	public Color getColor() {
		return color_;
	}
}

}

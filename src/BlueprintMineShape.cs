/*
 * Tower shape blueprint for mines: it stores a mine shape type, color, alpha multiplier and sway
 * flag. It passes them to a new TowerShapeMine on each call, or to the static mine graphic builder
 * for a standalone graphic.
 */
using Gfx;
using Scene;
using UnityEngine;

namespace Game {

public class BlueprintMineShape : ITowerShapeBlueprint {
	private Color color_;

	private TowerShapeVectorType mineShape_;

	private float alphaMult_;

	private bool sway_;

	/// <summary>
	/// The shorter constructors default the alpha multiplier to 1.0 and turn sway on.
	/// </summary>
	public BlueprintMineShape(TowerShapeVectorType mineShape, Color color) : this(mineShape, color, 1.0f, true) {
	}

	public BlueprintMineShape(TowerShapeVectorType mineShape, Color color, float alphaMultiplier) : this(mineShape, color, alphaMultiplier, true) {
	}

	public BlueprintMineShape(TowerShapeVectorType mineShape, Color color, float alphaMultiplier, bool sway) {
		color_ = color;
		mineShape_ = mineShape;
		alphaMult_ = alphaMultiplier;
		sway_ = sway;
	}

	public TowerShape createTowerShape(Vector2 pos, int lvl, ZGroup zOffset) {
		TowerShape shape = new TowerShapeMine(pos, lvl, color_, mineShape_, zOffset, alphaMult_, sway_);
		return shape;
	}

	public Graphic createTowerShapeGfx() {
		// The standalone graphic uses only color and shape type; the alpha multiplier and sway
		// apply only to full tower shapes.
		Graphic shapeGfx = TowerShapeMine.CreateMineGfx(color_, mineShape_);
		return shapeGfx;
	}

	public Color getColor() {
		return color_;
	}
}

}

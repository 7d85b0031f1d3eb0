/*
 * Turns two caller-supplied factory delegates into a tower shape blueprint, passing the stored
 * color to each one on every call.
 */
using System;
using Gfx;
using Scene;
using UnityEngine;

namespace Game {

public class BlueprintCustomShape : ITowerShapeBlueprint {
	private Color color_;

	private Func<Vector2, int, Color, ZGroup, TowerShape> shapeFunc_;
	private Func<Color, Graphic> shapeGfxFunc_;

	public BlueprintCustomShape(Func<Vector2, int, Color, ZGroup, TowerShape> shapeFunc, Func<Color, Graphic> shapeGfxFunc, Color color) {
		color_ = color;
		shapeFunc_ = shapeFunc;
		shapeGfxFunc_ = shapeGfxFunc;
	}

	/// <summary>
	/// Position, level and z offset are passed through unchanged, and the color is always the one
	/// given at construction.
	/// </summary>
	public TowerShape createTowerShape(Vector2 pos, int lvl, ZGroup zOffset) {
		TowerShape shape = shapeFunc_(pos, lvl, color_, zOffset);
		return shape;
	}

	public Graphic createTowerShapeGfx() {
		Graphic shapeGfx = shapeGfxFunc_(color_);
		return shapeGfx;
	}

	public Color getColor() {
		return color_;
	}
}

}

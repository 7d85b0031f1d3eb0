/*
 * Places a decal graphic in the combat scene's decal layer at a given position and angle. It
 * records the type, graphic index and angle the decal was made with so they can be read back. Each
 * DecalType entry holds the graphic list its decals draw from.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using Gfx;
using Scene;
using Util;

namespace Game {

  public class Decal : IFreeable {
    public Decal(Vector2 pos, DecalType type, float angle, int index) {
      index_ = index;
      angle_ = angle;

      type_ = type;
      // index must be a valid position in type.gfxs_, or the list indexer throws.
      gfxObj_ = new GraphicSceneObject(type.gfxs_[index], SceneType.COMBAT, pos, ZGroup.DECALS);
      gfxObj_.setOrientation(angle);
      SceneMgr.Instance.addSceneObject(gfxObj_);
    }

    public void move(Vector2 dist) {
      gfxObj_.move(dist);
    }

    public void moveTo(Vector2 pos) {
      gfxObj_.moveTo(pos);
    }

    public Vector2 getPosition() {
      return (gfxObj_.getPosition());
    }

    public float getAngle() {
      return (angle_);
    }

    public int getIndex() {
      return (index_);
    }

    public DecalType getType() {
      return (type_);
    }

    public void free() {
      gfxObj_.free();
    }

    private int index_;
    private float angle_;
    private DecalType type_;
    private GraphicSceneObject gfxObj_;
  }

  public class DecalType : CustomEnum<DecalType> {
    public DecalType(string name) : base(name) {
      gfxs_ = new List<Graphic>();
    }

    public DecalType(string name, List<Graphic> graphics) : base(name) {
      gfxs_ = graphics.Clone() as List<Graphic>;
    }

    public static readonly DecalType SIZE = new DecalType(null);

    /// <summary>
    /// Returns a clone of the stored graphic. The Decal constructor, by contrast, passes the stored
    /// entry directly.
    /// </summary>
    public Graphic getGraphic(int index) {
      Graphic gfx = gfxs_[index].Clone() as Graphic;
      return (gfx);
    }

    public int getGraphicCount() {
      return (gfxs_.Count);
    }

    internal List<Graphic> gfxs_;
  }
}

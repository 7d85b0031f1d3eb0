/*
 * Places a doodad graphic in the combat scene's units group and records its type and graphic
 * index. Each DoodadType entry holds a collision shape and a graphic list, and getGraphic and
 * getShape hand out clones of them. Doodads have no movement methods, so they stay where they were
 * made.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using Collision;
using Gfx;
using Scene;
using Util;

namespace Game {

  public class Doodad : IFreeable {
    public Doodad(Vector2 pos, DoodadType type, int index) {
      type_ = type;
      index_ = index;
      gfx_ = new GraphicSceneObject(type.gfxs_[index], SceneType.COMBAT, pos, ZGroup.UNITS, pos.y);
      SceneMgr.Instance.addSceneObject(gfx_);
    }

    public DoodadType getType() {
      return (type_);
    }

    public Vector2 getPosition() {
      return (gfx_.getPosition());
    }

    public int getIndex() {
      return (index_);
    }

    public void free() {
      gfx_.free();
    }

    private GraphicSceneObject gfx_;
    private DoodadType type_;
    private int index_;
  }

  public class DoodadType : CustomEnum<DoodadType> {
    /// <summary>
    /// The name-only form leaves shape_ and gfxs_ null, and the shape-only form leaves gfxs_ null.
    /// getGraphic, getGraphicCount and getShape need the fields they read to be set.
    /// </summary>
    public DoodadType(string name) : base(name) {}
    public DoodadType(string name, CollisionShape shape) : base(name) {
      shape_ = shape.Clone();
    }

    public DoodadType(string name, CollisionShape shape, List<Graphic> gfxs) : base(name) {
      shape_ = shape.Clone();
      gfxs_ = gfxs.Clone() as List<Graphic>;
    }

    public static readonly DoodadType SIZE = new DoodadType(null);

    public Graphic getGraphic(int index) {
      Graphic gfx = gfxs_[index].Clone() as Graphic;
      return (gfx);
    }

    public int getGraphicCount() {
      return (gfxs_.Count);
    }

    public CollisionShape getShape() {
      CollisionShape shape = shape_.Clone();
      return (shape);
    }

    internal List<Graphic> gfxs_;
    internal CollisionShape shape_;
  }
}

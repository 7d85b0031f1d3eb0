using System.Collections.Generic;
using Collision;
using Gfx;
using Math;
using Scene;
using UnityEngine;

namespace GameUtil {
   /// <summary>Graphics and scene objects that show collision shapes (ranges, areas, buttons).</summary>
   public static class DrawUtil {
      /// <summary>The shape drawn where it lies: circle, polygon, each shape of an assembly, or the bounds of any other.</summary>
      public static Graphic toGraphic(CollisionShape shape, Color lineColor, float lineWidth, Color fillColor) {
         if(shape is CollisionCircle) {
            return new VectorArt(shape.getPosition(), shape.getRadius(), lineColor, lineWidth, fillColor);
         }
         if(shape is CollisionPoly poly) {
            return new VectorArt(new List<Vector2>(poly.getPoints()), lineColor, lineWidth, fillColor);
         }
         if(shape is CollisionShapeAssembly assembly) {
            Graphic result = new Graphic();
            foreach(CollisionShape part in assembly.getShapes()) {
               Graphic partGfx = toGraphic(part, lineColor, lineWidth, fillColor);
               result.addGraphic(partGfx);
               partGfx.free();
            }
            return result;
         }
         return new VectorArt(shape.getBounds(), lineColor, lineWidth, fillColor);
      }

      /// <summary>A scene object at the shape's position showing it (not yet added to the scene).</summary>
      public static GraphicSceneObject toSceneObject(this CollisionShape shape, SceneType sceneType, Color lineColor, float lineWidth, ZGroup zGroup, float zIndex, Color fillColor) {
         Vector2 pos = shape.getPosition();
         Graphic gfx = toGraphic(shape, lineColor, lineWidth, fillColor);
         gfx.move(-pos);
         GraphicSceneObject result = new GraphicSceneObject(gfx, sceneType, pos, zGroup, zIndex);
         gfx.free();
         return result;
      }

      /// <summary>A scene object at the box's centre showing it (not yet added to the scene).</summary>
      public static GraphicSceneObject toSceneObject(AABBox box, SceneType sceneType, Color lineColor, float lineWidth, ZGroup zGroup, float zIndex, Color fillColor) {
         Vector2 pos = box.center_;
         box.move(-pos);
         VectorArt gfx = new VectorArt(box, lineColor, lineWidth, fillColor);
         GraphicSceneObject result = new GraphicSceneObject(gfx, sceneType, pos, zGroup, zIndex);
         gfx.free();
         return result;
      }

      public static GraphicSceneObject toSceneObject<M>(CollidableObject<M> obj, SceneType sceneType, Color lineColor, float lineWidth, ZGroup zGroup, float zIndex, Color fillColor) where M : CollidableObject<M> {
         return toSceneObject(obj.getShape(), sceneType, lineColor, lineWidth, zGroup, zIndex, fillColor);
      }

      /// <summary>An outline in color for each object of the broadphase (not yet added to the scene).</summary>
      public static List<GraphicSceneObject> toSceneObjects<T>(Broadphase<T> objs, SceneType sceneType, Color color) where T : CollidableObject<T> {
         List<GraphicSceneObject> result = new List<GraphicSceneObject>();
         foreach(T obj in objs.getObjects()) {
            result.Add(toSceneObject(obj.getShape(), sceneType, color, 1f, ZGroup.OVERLAY, 0f, new Color(0f, 0f, 0f, 0f)));
         }
         return result;
      }
   }
}

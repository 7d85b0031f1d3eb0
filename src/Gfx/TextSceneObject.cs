using Scene;
using UnityEngine;

namespace Gfx {
   /// <summary>A text placed in a scene; its words can be changed in place.</summary>
   public class TextSceneObject : GraphicSceneObject {
      public TextSceneObject(Text text, SceneType sceneType) : base(text, sceneType) {}

      public TextSceneObject(Text text, SceneType sceneType, Vector2 pos) : base(text, sceneType, pos) {}

      public TextSceneObject(Text text, SceneType sceneType, Vector2 pos, ZGroup zGroup) : base(text, sceneType, pos, zGroup) {}

      public TextSceneObject(Text text, SceneType sceneType, Vector2 pos, ZGroup zGroup, int zIndex) : base(text, sceneType, pos, zGroup, zIndex) {}

      public TextSceneObject(Text text, SceneType sceneType, ZGroup zGroup, int zIndex) : base(text, sceneType, zGroup, zIndex) {}

      public string getText() {
         return ((Text)getGraphic()).getText();
      }

      public void setText(string text) {
         ((Text)getGraphic()).setText(text);
      }

      /// <summary>The middle of the drawn text, in the scene.</summary>
      public Vector2 getTextCenterPos() {
         return getPosition() + ((Text)getGraphic()).getTextCenterPos();
      }
   }
}

using System.Collections.Generic;
using Loading;
using Math;
using UnityEngine;

namespace Gfx {
   /// <summary>
   /// A named piece of art, loaded from data as {"C": "Image", "P": [Name, Width, Height, AnimTime nodes]}.
   /// Art is a blank placeholder: a texture of its size with no pixels, centred on its position. A
   /// non-zero AnimTime makes it an animation of that length in seconds.
   /// </summary>
   public class Image : Graphic {
      private string name_ = "";
      private float w_;
      private float h_;

      private Image() : base(new GameObject("Image", typeof(MeshRenderer))) {}

      /// <summary>A copy drawn by a GameObject named after the art, with a blank texture of its size.</summary>
      public Image(Image o) : base(o) {
         name_ = o.name_;
         w_ = o.w_;
         h_ = o.h_;
         GameObject obj = getGameObject();
         obj.name = name_;
         Material material = new Material(VectorArt.WHITE_MATERIAL.shader);
         material.mainTexture = new Texture2D(Mathf.CeilToInt(w_), Mathf.CeilToInt(h_), TextureFormat.ARGB32, false) { name = name_ };
         obj.GetComponent<MeshRenderer>().sharedMaterial = material;
      }

      public static List<Loadable> GetLoadableParams() {
         return new List<Loadable> {
            LoadableString.CreateInstance("Name", "", LoadableUtil.SetVarByNameCallback<Image, string>("name_")),
            LoadableFloat.CreateInstance("Width", 0f, LoadableUtil.SetVarByNameCallback<Image, float>("w_")),
            LoadableFloat.CreateInstance("Height", 0f, LoadableUtil.SetVarByNameCallback<Image, float>("h_")),
            LoadableFloat.CreateInstance("AnimTime", 0f, LoadableUtil.SetVarByNameCallback<Image, float>("animTime_"))
         };
      }

      public override object Clone() {
         return new Image(this);
      }

      protected override AABBox getContentBounds() {
         return new AABBox(w_, h_, true);
      }
   }
}

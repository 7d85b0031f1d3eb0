// Stand-in for Unity's mesh, material and texture types: data holders that keep what is set on them;
// nothing is drawn.
namespace UnityEngine {
   public class Mesh : Object {
      /// <summary>
      /// Unlike Unity, whose mesh array properties hand out copies, these fields are the arrays
      /// themselves, so writing into a read array changes the mesh.
      /// </summary>
      public Vector3[] vertices = new Vector3[0];
      public Vector2[] uv = new Vector2[0];
      public Color32[] colors32 = new Color32[0];
      public int[] triangles = new int[0];

      public void Clear() {
         vertices = new Vector3[0];
         uv = new Vector2[0];
         colors32 = new Color32[0];
         triangles = new int[0];
      }

      internal Mesh copyMesh() {
         return new Mesh {
            name = name,
            vertices = (Vector3[])vertices.Clone(),
            uv = (Vector2[])uv.Clone(),
            colors32 = (Color32[])colors32.Clone(),
            triangles = (int[])triangles.Clone()
         };
      }
   }

   public class MeshFilter : Component {
      private Mesh mesh_;
      private bool ownsMesh_;

      public Mesh sharedMesh {
         get { return mesh_; }
         set {
            mesh_ = value;
            ownsMesh_ = false;
         }
      }

      /// <summary>As Unity: the filter's own mesh, created or copied from the shared one on first read.</summary>
      public Mesh mesh {
         get {
            if(mesh_ == null) {
               mesh_ = new Mesh();
            } else if(!ownsMesh_) {
               mesh_ = mesh_.copyMesh();
            }
            ownsMesh_ = true;
            return mesh_;
         }
      }

      internal override Component copy() {
         MeshFilter c = (MeshFilter)base.copy();
         c.ownsMesh_ = false;
         return c;
      }
   }

   public class Renderer : Component {
      public Material sharedMaterial;
      public bool receiveShadows = true;
      public UnityEngine.Rendering.ShadowCastingMode shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On;

      /// <summary>As Unity: the renderer's own copy of the shared material, made on first read.</summary>
      public Material material {
         get {
            if(sharedMaterial == null || !ownsMaterial_) {
               sharedMaterial = sharedMaterial == null ? new Material((Shader)null) : new Material(sharedMaterial);
               ownsMaterial_ = true;
            }
            return sharedMaterial;
         }
         set {
            sharedMaterial = value;
            ownsMaterial_ = true;
         }
      }

      private bool ownsMaterial_;

      internal override Component copy() {
         Renderer c = (Renderer)base.copy();
         c.ownsMaterial_ = false;
         return c;
      }
   }

   public class MeshRenderer : Renderer {}

   public class SpriteRenderer : Renderer {}

   public class Shader : Object {
      public static Shader Find(string name) {
         // Unlike Unity, which gives null for a shader it cannot find, this returns a new Shader
         // for any name.
         return new Shader { name = name };
      }
   }

   public class Material : Object {
      public Shader shader;
      public Color color = Color.white;
      public Texture mainTexture;

      public Material(Shader shader) {
         this.shader = shader;
      }

      public Material(Material source) {
         name = source.name;
         shader = source.shader;
         color = source.color;
         mainTexture = source.mainTexture;
      }
   }

   public class Texture : Object {
      public int width { get; protected set; }
      public int height { get; protected set; }
   }

   public enum TextureFormat {
      ARGB32
   }

   public class Texture2D : Texture {
      private Color32[] pixels_;

      public Texture2D(int width, int height, TextureFormat format, bool mipChain) {
         this.width = width;
         this.height = height;
         pixels_ = new Color32[width * height];
      }

      public Color32[] GetPixels32() {
         return (Color32[])pixels_.Clone();
      }

      public void SetPixels32(Color32[] colors) {
         // Unity throws when the array is shorter than width times height; this stub takes an
         // array of any length.
         pixels_ = (Color32[])colors.Clone();
      }

      /// <summary>Uploads to the graphics card in Unity; nothing is drawn here.</summary>
      public void Apply() {}
   }

   public class Font : Object {}

   public enum TextAlignment {
      Left,
      Center,
      Right
   }
}

namespace UnityEngine.Rendering {
   public enum ShadowCastingMode {
      Off,
      On
   }
}

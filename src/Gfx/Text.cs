using System.Collections.Generic;
using Math;
using UnityEngine;

namespace Gfx {
   /// <summary>
   /// Lines of text in one font and size, wrapped to a width if one is given. Fonts have a fixed
   /// metric: each glyph is size * 0.6 wide and size high. The position is the text's vertical middle,
   /// at its left edge, centre or right edge as aligned.
   /// </summary>
   public class Text : Graphic {
      public static readonly float GLYPH_WIDTH = 0.6f;

      private string text_;
      private readonly Font font_;
      private readonly int size_;
      private readonly TextAlignment alignment_;
      private readonly float maxWidth_;
      private List<string> lines_ = new List<string>();
      private readonly TextMesh mesh_;

      public Text(string text, Font font, int size, Color color) : this(text, font, size, color, TextAlignment.Left) {}

      public Text(string text, Font font, int size, Color color, TextAlignment alignment) : this(text, font, size, color, alignment, float.MaxValue) {}

      public Text(string text, Font font, int size, Color color, TextAlignment alignment, float maxWidth) : base(new GameObject("Text")) {
         font_ = font;
         size_ = size;
         alignment_ = alignment;
         maxWidth_ = maxWidth;
         color_ = color;
         GameObject meshObj = new GameObject("TextMesh", typeof(TextMesh));
         meshObj.transform.parent = getGameObject().transform;
         mesh_ = meshObj.GetComponent<TextMesh>();
         mesh_.font = font;
         mesh_.fontSize = size;
         mesh_.alignment = alignment;
         setText(text);
      }

      public Text(Text o) : base(o) {
         text_ = o.text_;
         font_ = o.font_;
         size_ = o.size_;
         alignment_ = o.alignment_;
         maxWidth_ = o.maxWidth_;
         lines_ = new List<string>(o.lines_);
         mesh_ = getGameObject().GetComponentsInChildren<TextMesh>(true)[0];
      }

      public override object Clone() {
         return new Text(this);
      }

      public new int width_ { get { return Mathf.CeilToInt(base.width_); } }

      public new int height_ { get { return Mathf.CeilToInt(base.height_); } }

      public string getText() {
         return text_;
      }

      /// <summary>Lays the text out again: lines broken at '\n' and, word by word, at the width.</summary>
      public void setText(string text) {
         text_ = text;
         lines_.Clear();
         float glyphWidth = size_ * GLYPH_WIDTH;
         foreach(string paragraph in text.Split('\n')) {
            string line = "";
            foreach(string word in paragraph.Split(' ')) {
               string candidate = line.Length == 0 ? word : line + " " + word;
               if(line.Length > 0 && candidate.Length * glyphWidth > maxWidth_) {
                  lines_.Add(line);
                  line = word;
               } else {
                  line = candidate;
               }
            }
            lines_.Add(line);
         }
         float width = 0f;
         foreach(string line in lines_) {
            width = Mathf.Max(width, line.Length * glyphWidth);
         }
         float height = lines_.Count * size_;
         float left = alignment_ == TextAlignment.Left ? 0f : alignment_ == TextAlignment.Center ? -width * 0.5f : -width;
         AABBox bounds = new AABBox(left, left + width, -height * 0.5f, height * 0.5f);
         setContentBounds(bounds);
         mesh_.text = string.Join("\n", lines_);
         mesh_.transform.localPosition = new Vector3(bounds.center_.x, 0f, 0f);
      }

      public Font getFont() {
         return font_;
      }

      public int getLineCount() {
         return lines_.Count;
      }

      /// <summary>The middle of the drawn text.</summary>
      public Vector2 getTextCenterPos() {
         return getBounds().center_;
      }
   }
}

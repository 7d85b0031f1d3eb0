/*
 * Holds one labelled stat line for display: a DescriptionType, its text and a color. It sorts by
 * type and then by text, and its loader hooks fill the fields by name.
 */
using Loading;
using System.Collections.Generic;
using Util;
using UnityEngine;

namespace Game {
   public class Description : System.ICloneable {
      /// <summary>
      /// Returns the difference of the types' val_ values, so an lhs of 2 and an rhs of 5 give -3
      /// and lhs sorts first. Equal types fall back to comparing the strings.
      /// </summary>
      public static int DescriptionCompare(Description lhs, Description rhs) {
         int rVal = lhs.type_.val_ - rhs.type_.val_;
         if (rVal == 0) {
            return CompareFunctions.CompareString(lhs.desc_, rhs.desc_);
         }
         return rVal;
      }

      private Description() { }

      public Description(DescriptionType type, string desc) : this(type, desc, ColorUtil.WHITE) {}

      public Description(DescriptionType type, string desc, UnityEngine.Color color) {
         type_ = type;
         desc_ = desc;
         color_ = color;
      }

      /// <summary>
      /// The loader fills an instance through setters keyed on the field names, so renaming type_,
      /// desc_ or color_ breaks loading. Missing values default to DMG, an empty string and white.
      /// </summary>
      private static List<Loadable> GetLoadableParams() {
         List<Loadable> vars = new List<Loadable>();
         vars.Add(LoadableCustomEnum.CreateInstance<DescriptionType>("Type", DescriptionType.DMG, LoadableUtil.SetVarByNameCallback<Description, DescriptionType>("type_")));
         vars.Add(LoadableString.CreateInstance("Description", "", LoadableUtil.SetVarByNameCallback<Description, string>("desc_")));
         vars.Add(LoadableColor.CreateInstance("Color", Color.white, LoadableUtil.SetVarByNameCallback<Description, Color>("color_")));
         return vars;
      }

      public DescriptionType getType() {
         return type_;
      }

      public string getDescription() {
         return desc_;
      }

      public UnityEngine.Color getColor() {
         return color_;
      }

      #region ICloneable Members

      /// <summary>
      /// The copy shares the same DescriptionType instance.
      /// </summary>
      public object Clone() {
         return new Description(type_, desc_, color_);
      }

      #endregion

      private DescriptionType type_;
      private string desc_;
      private UnityEngine.Color color_;
   }
}

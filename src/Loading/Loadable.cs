using System;
using System.Text.Json.Nodes;

namespace Loading {
   /// <summary>
   /// One named value of a loadable class. The class's GetLoadables()/GetLoadableParams() give
   /// templates (name, default, setter); a data node {"N": name, "P": value} read through the
   /// kind's static FromJson(JsonNode, bool) gives a value loadable, and template.load(target,
   /// value) hands that value to the target through the template's setter.
   /// </summary>
   public abstract class Loadable {
      private string name_;

      public Loadable(string name) {
         name_ = name;
      }

      public string getName() {
         return name_;
      }

      public void setName(string name) {
         name_ = name;
      }

      /// <summary>The value held (null for the kinds that hold none).</summary>
      public virtual object getValue() {
         return null;
      }

      /// <summary>Whether this holds the same value as the given default loadable.</summary>
      public virtual bool isDefault(Loadable defaultLoadable) {
         return Equals(getValue(), defaultLoadable.getValue());
      }

      /// <summary>Sets valueLoadable's value on target through this loadable's setter.</summary>
      public virtual void load(object target, Loadable valueLoadable) {
      }

      /// <summary>Draws this loadable's field in the data editor.</summary>
      protected virtual void doOnGUI() {
      }

      /// <summary>The {"N": name, "P": value} node (null for the kinds that hold nothing).</summary>
      public JsonNode toJson() {
         return doToJson();
      }

      protected virtual JsonNode doToJson() {
         return null;
      }

      protected static JsonObject Node(string name, JsonNode value) {
         return new JsonObject { ["N"] = name, ["P"] = value };
      }
   }

   /// <summary>A loadable holding one value of type T, set on the target by a setter.</summary>
   public abstract class LoadableValue<T> : Loadable {
      protected readonly T value_;
      private readonly Action<object, T> callback_;

      protected LoadableValue(string name, T value, Action<object, T> callback) : base(name) {
         value_ = value;
         callback_ = callback;
      }

      public override object getValue() {
         return value_;
      }

      public override void load(object target, Loadable valueLoadable) {
         callback_(target, (T)valueLoadable.getValue());
      }

      protected override JsonNode doToJson() {
         return Node(getName(), value_ == null ? null : toJsonValue());
      }

      /// <summary>The "P" of this loadable's node.</summary>
      protected abstract JsonNode toJsonValue();
   }
}

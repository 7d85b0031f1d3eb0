namespace GameUtil {
   /// <summary>Named by src/MapInfoBar.cs's usings only; nothing in the game uses it yet.</summary>
   public class Tween {}
}

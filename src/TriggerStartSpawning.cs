/*
 * Trigger whose listen, onTrigger, update and free do nothing; Clone and Parse each return a new
 * instance, and Parse ignores its value string.
 */
namespace Game {
    public class TriggerStartSpawning : Trigger {
        public TriggerStartSpawning() {}

        #region Trigger
        public override void listen() {
        }

        public void onTrigger(GameEvent e) {
        }

        public override void update(float elapsedTime) {
        }

        public override object Clone() {
            return new TriggerStartSpawning();
        }

        public override void free() {
        }
        #endregion

        public static new TriggerStartSpawning Parse(string value) {
            return new TriggerStartSpawning();
        }
    }
}

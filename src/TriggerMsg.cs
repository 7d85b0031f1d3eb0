/*
 * Shows a plain UI message once a matching show event arrives, and clears it on a matching hide
 * event or after duration_ seconds, whichever comes first. listen must run first to register both
 * handlers. Showing removes the show handler, and hiding or free removes both, so the message
 * appears at most once per listen.
 */
using Scene;
using System.Xml;

namespace Game
{
	/// @ingroup Messaging
	/// @brief Show a UI message that has no functionality.
    public class TriggerMsg : Trigger
    {
		/// <summary>
		/// The descriptors are cloned so each trigger owns its own copies.
		/// </summary>
		public TriggerMsg(string msg, EventDescriptor show, EventDescriptor hide, float duration) {
            msg_ = msg;
            show_ = show.Clone() as EventDescriptor;
            hide_ = hide.Clone() as EventDescriptor;
            duration_ = duration;
        }

        // Trigger API.
        public override void listen() {
            Game game = GameMgr.Instance.getGame();
            game.addEventListener(show_.getTypes(), onShow);
            game.addEventListener(hide_.getTypes(), onHide);
        }

        // Private.
        private void onShow(GameEvent e) {
            if (!show_.matches(e)) {
                return;
            }

            UiMgr uiMgr = GameMgr.Instance.getUiMgr();
            uiId_ = uiMgr.showMsg(msg_);

            Game game = GameMgr.Instance.getGame();
            game.removeEventListener(show_.getTypes(), onShow);
            // Restarting the timer here makes duration_ count from the moment the message appears.
            currTime_ = 0.0f;
        }

        private void onHide() {
            // A null event skips the hide match check; update uses this path when the duration
            // runs out.
            onHide(null);
        }

        private void onHide(GameEvent e) {
            if (e != null && !hide_.matches(e)) {
                return;
            }

            if (uiId_ != null) {
                UiMgr uiMgr = GameMgr.Instance.getUiMgr();
                uiMgr.clearInfo(uiId_);
                uiId_ = null;
            }

            Game game = GameMgr.Instance.getGame();
            // Both handlers are removed, so after hiding, no later show event brings the message
            // back until listen runs again.
            game.removeEventListener(hide_.getTypes(), onHide);
            game.removeEventListener(show_.getTypes(), onShow);
        }

        // Trigger API.
        public override void update(float elapsedTime) {
            // Time only accumulates while a message is visible.
            if (uiId_ != null) {
                currTime_ += elapsedTime;
                if (currTime_ >= duration_) {
                    onHide();
                }
            }
        }

        public override object Clone() {
            // The clone copies only the values. Its constructor clones the descriptors again, and
            // it starts with no message shown.
            TriggerMsg clone = new TriggerMsg(msg_, show_, hide_, duration_);
            return clone;
        }

        public override void free() {
            // A visible message is cleared from the UI before the id is dropped.
            if (uiId_ != null) {
                UiMgr uiMgr = GameMgr.Instance.getUiMgr();
                uiMgr.clearInfo(uiId_);
                uiId_ = null;
            }

            Game game = GameMgr.Instance.getGame();
            game.removeEventListener(show_.getTypes(), onShow);
            game.removeEventListener(hide_.getTypes(), onHide);
        }

        public static TriggerMsg Parse(string value) {
            XmlDocument doc = new XmlDocument();
            // With no resolver set, external resources referenced by the XML are not fetched.
            doc.XmlResolver = null;
            doc.LoadXml(value);
            XmlNode node = doc.FirstChild;

            XmlAttribute msgAttribute = node.Attributes["Message"];
            XmlAttribute showAttribute = node.Attributes["Show"];
            XmlAttribute hideAttribute = node.Attributes["Hide"];
            XmlAttribute durationAttribute = node.Attributes["Duration"];

            string msg = (msgAttribute != null) ? msgAttribute.Value : "";
            EventDescriptor show = (showAttribute != null) ? EventDescriptor.Parse(showAttribute.Value) : EventDescriptorNever.DEFAULT;
            EventDescriptor hide = (hideAttribute != null) ? EventDescriptor.Parse(hideAttribute.Value) : EventDescriptorNever.DEFAULT;
            // Duration must parse as a non-negative whole number of seconds; without it the
            // default is 100,000,000 seconds. A missing Show or Hide becomes
            // EventDescriptorNever.DEFAULT.
            float duration = (durationAttribute != null) ? uint.Parse(durationAttribute.Value) : 100000 * 1000;
            return new TriggerMsg(msg, show, hide, duration);
        }

        // State.
        string msg_;
        EventDescriptor show_;
        EventDescriptor hide_;
        UiId uiId_;
        float duration_;
		float currTime_;
    }
}

/*
 * Description:	Adds a hardcoded amount of minerals if the event is fired.
 */

using System.Xml;

namespace Game
{
	/*
	 * Adds a set number of minerals on events.
	 */
	public class TriggerAddMinerals : Trigger
	{
		private uint qty_;
		private EventDescriptor triggerEvent_;

        public TriggerAddMinerals(uint qty, EventDescriptor triggerEvent)
		{
			this.qty_ = qty;
			// Keeps its own copy, so later changes to the caller's descriptor do not retarget this
			// trigger.
			this.triggerEvent_ = triggerEvent.Clone() as EventDescriptor;
		}

		public override void listen()
		{
			Game game = GameMgr.Instance.getGame();
			// Listens for every type the descriptor names; onShow still checks the full match
			// before acting.
			game.addEventListener(this.triggerEvent_.getTypes(), onShow);
		}

		private void onShow(GameEvent e)
		{
			//check whether the event matches the trigger event.
			bool matches = this.triggerEvent_.matches(e);
			if (matches)
			{
				GameMap map = GameMgr.Instance.getGameMap();
				Base mapBase = map.getBaseRef();
				mapBase.mine(this.qty_);
			}
		}

		public override void update(float elapsedTime)
		{
		}
		
		//Create a copy of this object.
		public override object Clone()
		{
			TriggerAddMinerals returnVal = new TriggerAddMinerals(this.qty_, this.triggerEvent_);

			return returnVal;
		}

		//Turns off the listening capability.
		public override void free()
		{
			Game game = GameMgr.Instance.getGame();
			// Removes the same method and types that listen added; a trigger freed without
			// listening only asks to remove a listener it never added.
			game.removeEventListener(this.triggerEvent_.getTypes(), onShow);
		}

		//Converts the given data to an actual object.
		public static TriggerAddMinerals Parse(string value)
		{
			XmlDocument doc = new XmlDocument();
			// No resolver, so the XML loader does not fetch external entities or DTDs.
			doc.XmlResolver = null;
			doc.LoadXml(value);
			XmlNode main = doc.FirstChild;
			XmlAttribute qAttr = main.Attributes["Qty"];
			XmlAttribute eAttr = main.Attributes["TriggerEvent"];
			// Missing Qty gives 0; a Qty that is not a valid unsigned number throws.
			uint qty = qAttr != null ? uint.Parse(qAttr.Value) : 0;
			// Missing TriggerEvent falls back to the Never descriptor, which leaves the trigger
			// inert.
			EventDescriptor eDesc = eAttr != null ? EventDescriptor.Parse(eAttr.Value) : EventDescriptorNever.DEFAULT;

			return new TriggerAddMinerals(qty, eDesc);
		}
	}
}

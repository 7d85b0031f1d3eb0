using System;
using System.Collections.Generic;

using Util;

namespace Game
{
	/*
	 * Can be created on instnatiation and attaches to a particular event when
	 * it occurs, creating a reaction on the game's part.
	 * Aids with hardcoding tutorial.
	 */
	public abstract class Trigger : IFreeable, ICloneable
	{
		/// <summary>
		/// Filled on the first Parse and reused, so reflection over the types runs once.
		/// </summary>
		private static List<Type> subTypes;

		public Trigger() {}
		//Sets up a trigger for some event on
		//instantiation.
		public abstract void listen();
		//Called on update
		public abstract void update(float elapsedTime);
		//Called when copied
		public abstract object Clone();
		//Turn off functionality
		public abstract void free();

		public static Trigger Parse(string value)
		{
			if (Trigger.subTypes == null)
			{
				Trigger.subTypes = ReflectionUtil.GetSubclasses(typeof(Trigger));
			}

			//get the name of the trigger subclass
			int start1 = value.IndexOf("::") + 2;
			int end1 = value.IndexOf(" ");
			string subTypeName = value.Substring(start1, end1-start1);

			// Wraps the remaining text in angle brackets so the subclass gets an XML element it
			// can load.
			string tData = "<"+StringUtil.FromXmlEmbeddable(value.Substring(end1 + 1))+">";

			foreach(Type subType in Trigger.subTypes)
			{
				//find the subclass with that name
				if (subType.Name == subTypeName)
				{
					//send it the event data and run it's parsing function.
					return subType.GetMethod("Parse").Invoke(null, new object[] {tData}) as Trigger;
				}
			}
			throw new Exception("Couldn't find subclasse called "+subTypeName);
		}
	}
}

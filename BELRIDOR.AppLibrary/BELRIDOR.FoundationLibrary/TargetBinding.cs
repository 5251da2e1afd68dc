/*
 * Pairs a target object with an action to be run on it. Both are fixed at construction and exposed
 * read-only.
 */
using System;

namespace BELRIDOR.FoundationLibrary {
	public class PropertyPathBinding {
		protected object _mTarget;

		public object Target {
			get { return _mTarget; }
		}

		protected Action <object> _mAction;

		public Action <object> Action {
			get { return _mAction; }
		}

		public PropertyPathBinding (object obj, Action <object> action)
		{
			_mTarget = obj;
			_mAction = action;
		}
	}
}

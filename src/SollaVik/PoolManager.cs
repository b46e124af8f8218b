/*
 * Keeps a registry of object pools keyed by T, storing each pool as object so that pools of
 * different element types share one dictionary. Callers create or register pools with Add, look
 * them up with Get and detach them with Release, naming the element type U on each typed call.
 */
using UnityEngine;

using System;
using System.Collections.Generic;

namespace SollaVik {
	public class PoolManager<T> where T : IConvertible {

		Dictionary<T, object> index;
		
		public PoolManager () {
			index = new Dictionary<T, object> ();
		}
		
		public void Add (T key, object pool) {
			if (!index.ContainsKey (key)) {
				index.Add (key, pool);
			}
		}
		
		/// <summary>
		/// If the key is already registered, this returns null and leaves the existing pool in
		/// place.
		/// </summary>
		public ObjectPool<U> Add<U> (T key, int size, bool grow) where U : class {
			ObjectPool<U> retval = null;
			if (!index.ContainsKey (key)) {
				retval = new ObjectPool<U>(size, grow);
				index.Add (key, retval);
			}
			return retval;
		}

		public ObjectPool<U> Release<U> (T key) where U : class {
			ObjectPool<U> pool;
			if (Get<U> (key, out pool)) {
				index.Remove (key);
				return pool;
			}
			return null;
		}
		
		/// <summary>
		/// Returns true whenever the key exists; pool is then null if the stored object is not an
		/// ObjectPool&lt;U&gt;.
		/// </summary>
		public bool Get<U> (T key, out ObjectPool<U> pool) where U : class {
			object stored;
			if (index.TryGetValue (key, out stored)) {
				pool = stored as ObjectPool<U> ;
				stored = null;
				return true;
			}
			pool = null;
			return false;
		}
		
		public Dictionary<T, object> Index {
			get { return index; }
		}
		
		public override string ToString ()
		{
			return string.Concat ("PoolManager<", typeof (T), "> Index: \n", PrintIndex ());
		}
		
		string PrintIndex() {
			string retval = string.Empty;
			foreach (var kv in this.index) {
				retval = retval + "    " + kv.Key.ToString () + ": " + kv.Value.ToString () + '\n';
			}
			return retval;
		}
	}	
}

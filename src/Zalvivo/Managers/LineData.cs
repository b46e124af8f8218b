/*
 * Holds one line's producers, consumers, transformers and ordered segments, with an id taken from
 * LineManager.LINE_ID_COUNTER.
 */
using System.Collections.Generic;
using Zalvivo;
using Zalvivo.Grids;
using Zalvivo.Interfaces;
using UnityEngine;
using SollaVik;

namespace Zalvivo.Managers {
	public class LineData {
		int _id;

		public int id { get { return _id; } }

		public List<ICircuitEntityBehaviour> producers = new List<ICircuitEntityBehaviour> ();
		public List<ICircuitEntityBehaviour> consumers = new List<ICircuitEntityBehaviour> ();
		public List<ICircuitEntityBehaviour> transformers = new List<ICircuitEntityBehaviour> ();
		public LinkedList<ICircuitEntityBehaviour> segments = new LinkedList<ICircuitEntityBehaviour> ();

		public LineData () {
			// The shared counter is incremented before it is read, so each new line takes the next
			// number.
			_id = ++LineManager.LINE_ID_COUNTER;
		}
	}
}

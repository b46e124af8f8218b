/*
 * Fires timeline entries as score progress crosses their times. Init re-arms every entry and binds
 * its events to it. Each Update then scales ScoreManager.Progress by 100 and compares it with the
 * previous value.
 */
namespace Zalvivo.Events {
	using System.Collections.Generic;
	using FullSerializer;
	using UnityEngine;
	using Zalvivo.Managers;

	[fsObject(MemberSerialization = fsMemberSerialization.OptIn)]
	public class TimeLine {

		private const float _endTime = 100;
		private Zalvivo.Managers.ScoreManager _scoreManager;
		private float _time, _lastTime;

		[SerializeField]
		List<TimeLineEntry> _timeLine = new List<TimeLineEntry>();

		public TimeLine() { }

		public List<TimeLineEntry> TimeLineEntries { get { return _timeLine; } }

		/// <summary>
		/// Events are initialised with their owning entry and each entry may fire again; null
		/// events are skipped here and in Update.
		/// </summary>
		public void Init(EventManager eventManager, ModuleRefs refs) {
			_scoreManager = refs.scoreManager;
			_time = 0;

			foreach (var entry in _timeLine) {
				entry.done = false;
				foreach (var ev in entry.Events) {
					if (ev != null) {
						ev.Init(refs, entry);
					}
				}
			}
		}

		public void Update(float deltaTime) {
			_lastTime = _time;
			_time = _scoreManager.Progress * _endTime;

			TimeLineEntry entry = null;
			for (int i = 0, numEntries = _timeLine.Count; i < numEntries; ++i) {
				entry = _timeLine[i];
				if (entry == null) 			continue;
				if (entry.done) 	 		continue;
				// A progress entry fires when the value rises past it: going from 40 to 45, an
				// entry at 45 fires but one at 40 does not. A stagnation entry fires when the
				// value falls back over it: going from 45 to 40, an entry at 40 fires.
				if ((entry.activateWithProgress && entry.time <= _time && entry.time > _lastTime) || 
					(entry.activateWithStagnation && entry.time >= _time && entry.time < _lastTime)) {

						foreach (var ev in entry.Events) {
							if (ev != null) {
								ev.Activate();
							}
						}
						// A non-repeating entry stays done until the next Init clears the flag.
						if (!entry.repeat) entry.done = true;
				}
			}
		}
	}	// END OF TIMELINE
}

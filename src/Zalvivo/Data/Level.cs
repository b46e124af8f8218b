using Zalvivo.EventTriggers;
using Zalvivo.Grids;
using Zalvivo.Events;
using System.Collections.Generic;
using System;
using Zalvivo.Managers;
using Zalvivo.Interfaces;
using UnityEngine;


namespace Zalvivo.Data{
	
	/// <summary>Information model for a level.</summary>
	public class Level{

		/// <summary>The name of this level.</summary>
		[NonSerialized]
		public string levelName;
		/// <summary>Extra level data.</summary>
		public GenericLevelData levelData;
		/// <summary>The weather the level starts with.</summary>
		public WeatherManager.WeatherControllData startWeather;
		/// <summary>The grid or map of the level.</summary>
		public Grid grid;
		/// <summary>The entity definitions of the level.</summary>
		public List<IGameEntityDefinition> stage;
		/// <summary>An object that takes events and triggers them at a specified game time.</summary>
		public TimeLine timeLine = new TimeLine();
		/// <summary>The message triggers of the level.</summary>
		public List<IMessageTrigger> events = new List<IMessageTrigger>();
	}
}

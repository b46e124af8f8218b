/*
 * Declares the payload classes passed through Messenger, plus ModuleRefs, which groups references
 * to managers and components. Each payload derives from Message and carries only public fields.
 * The class is the routing key: listeners register per class, as PositionAtFarFrustum does for the
 * two camera notifications. Classes that implement IEntityMessage expose their target entity
 * through an explicit interface property, so generic handlers can read it without knowing the
 * concrete message.
 */
using SollaVik;
using UnityEngine;
using Zalvivo.Data;
using Zalvivo.UI;
using SyvoTra;

namespace Zalvivo
{
	// Q = query
	// N = notification
	// C = command

	public class NValueAdjusterChanged : Message
	{
		public float value;
		public bool binary;
	}

	public class NScoreUpdated : Message
	{
		public float progress;
		public float delta;

		public bool isActive;
		public float time;
		public float score;
		public GenericStatus status;
		public int stars;
		public string hint;
	}

	public class NProgressUpdated : Message
	{
		public float delta;
		public float value;
	}

	public class NTriggerProgressAudio : Message
	{
		public float value;
		public int sequence;
		public int sequenceMax;
		public int sequenceDelta;
	}

	public class NGameOver : Message
	{
		public int stars;
		public float score;
		public float time;
		public GenericStatus status;
	}

	/// <summary>
	/// PositionAtFarFrustum listens for this and NCameraZoomChange but reads neither payload; it
	/// recomputes its placement from the camera itself.
	/// </summary>
	public class NCameraPositionChange : Message
	{
		public Vector3 cameraPosition;
	}

	public class NCameraZoomChange : Message
	{
		public float cameraZoom;
		public CameraZoomLevel cameraZoomLevel;
	}

	public class NZoomLevelChange : Message
	{
		public CameraZoomLevel zoomLevel;
	}

	/// <summary>
	/// The explicit property returns the public field, so whatever a sender assigns to entity is
	/// what IEntityMessage consumers see.
	/// </summary>
	public class NFocusedEntityChanged : Message, IEntityMessage
	{
		public Interfaces.IGameEntityBehaviour entity;
		Interfaces.IGameEntityBehaviour IEntityMessage.entity { get { return entity; } }
	}

	/// <summary>
	/// These messages carry no fields; receiving the class is the whole signal.
	/// </summary>
	public class NEventCardOpen : Message { }
	public class NEventCardClose : Message { }
	public class NEventCardClosed : Message { }
	public class NEnterPanel : Message { public UIPanelType type; }
	public class NExitPanel : Message { public UIPanelType type; }

	public class NCustomEvent : Message
	{
		public string eventName;
	}

	public class NEntityMessage : Message, IEntityMessage
	{
		public Interfaces.IGameEntityBehaviour entity;
		Interfaces.IGameEntityBehaviour IEntityMessage.entity { get { return entity; } }
	}

	/// <summary>
	/// A command whose entity field is typed as SwedenBehaviour, which the explicit property hands
	/// out as IGameEntityBehaviour; producerEnabled carries the requested mode.
	/// </summary>
	public class CToggleSwedenMode : Message, IEntityMessage
	{
		public Behaviours.Entities.SwedenBehaviour entity;
		public bool producerEnabled;
		Interfaces.IGameEntityBehaviour IEntityMessage.entity { get { return entity; } }
	}

	public class NTimeUpdate : Message { }

	public class QCurrencyAvailable : Message
	{
		public CurrencyType type;
		public int amount;
	}

	public class QRepairRequest : Message, IEntityMessage
	{
		public Interfaces.IGameEntityBehaviour entity;
		public RepairJob job;
		public float duration;
		Interfaces.IGameEntityBehaviour IEntityMessage.entity { get { return entity; } }
	};

	public class QVisibleCableButtons : Message
	{
		public bool value;
	}

	public class QVisibleAdjuster : Message
	{
		public bool value;
	}

	/// <summary>
	/// Not a Message; nothing here fills these references, so they stay null until other code
	/// assigns them.
	/// </summary>
	public class ModuleRefs
	{
		public Managers.CurrencyManager currency;
		public Managers.EntityManager entities;
		public Managers.EntityRepairer repairer;
		public Managers.EntityConstruction constructor;
		public Managers.LevelManager level;
		public Sim.Simulator simulator;
		public Managers.HzMonitor hzMonitor;
		public Managers.WeatherManager weather;
		public Managers.ScoreManager scoreManager;
		public Managers.SaveDataManager saveData;
		public Managers.CircuitMonitor circuitMonitor;
		public MobileTouchCamera mobileTouchCamera;
		public Managers.ZoomManager zoomManager;
		public Managers.LineManager lineManager;
		public Managers.EventManager eventManager;
		public Managers.LinePulseManager linePulseManager;
		public Managers.HighScoreManager highScoreManager;
		public Managers.ConnectionManager connectionManager;
		public Managers.UIManager ui;
		public AdsManager ads;
	}
}

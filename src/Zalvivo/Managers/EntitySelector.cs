using UnityEngine;
using System.Collections.Generic;
using Zalvivo.Behaviours.Entities;
using Zalvivo.Behaviours;
using Zalvivo.Interfaces;
using Zalvivo.Data;
using Zalvivo.Sim;
using SollaVik;

using SelectDelegate = System.Action<Zalvivo.Interfaces.IGameEntityBehaviour>;

namespace Zalvivo.Managers
{
	/// <summary>
	/// Returns what virtual board element player clicked
	/// </summary>
	public class EntitySelector
	{
		private ModuleRefs modules;

		private GOAssembler selectorBox;

		/// <summary>
		/// List of entities that can be selected.
		/// </summary>
		private static List<IGameEntityBehaviour> _limitSelectionTo;
		
		/// <summary>
		/// Not used.
		/// </summary>
		private static System.Action<Animator> oh;
		
		public EntitySelector(ModuleRefs modRefs)
		{
			modules = modRefs;

			CurrentlySelected = null;
			Messenger.AddListener<NPointerClick>(OnPointerClick);
			Messenger.AddListener<CSelectEntity>(OnSelectEntity);
			Messenger.AddListener<NSelectedEntity>(OnSelectedEntity);
			Messenger.AddListener<NDeselectedEntity>(OnDeselectedEntity);
			Messenger.AddListener<CDeselectEntity>(OnDeselectEntity);
			Messenger.AddListener<NLevelLoading>(OnLevelLoading);
			Messenger.AddListener<NLevelUnloading>(OnLevelUnloading);
			Messenger.AddListener<CLimitEntitySelect>(OnLimitSelect);
			
			var prefab = ResourceManager.LoadPrefab("SelectionBox");
			selectorBox = GOAssembler.Instantiate(prefab)
									 .SetParent(modules.level.root, true)
									 .SetName("SelectionBox")
									 .SetActive(false);
			prefab = null;
		}

		/// <summary>
		/// Get <see cref="IGameEntityBehaviour"/> which is currently selected
		/// </summary>
		public static IGameEntityBehaviour CurrentlySelected { get; private set; }

		public static List<IGameEntityBehaviour> LimitSelectionTo
		{
			get { return _limitSelectionTo; }
			// The setter only dispatches; the stored list changes when OnLimitSelect handles the
			// message, and null lifts the limit.
			set { Messenger.Dispatch(new CLimitEntitySelect(){ entities = value });}
		}
		
		private void OnLimitSelect(CLimitEntitySelect msg)
		{
			_limitSelectionTo = msg.entities;
		}

		private void OnSelectEntity(CSelectEntity msg)
		{
			// Any other selected piece is deselected before the limit check, so a blocked
			// selection still clears the old one.
			DeselectEntity(msg.entity);

			if(LimitSelectionTo != null && !LimitSelectionTo.Contains(msg.entity))
				return;

			CurrentlySelected = msg.entity;
			Messenger.Dispatch(new NSelectedEntity
			                   {
									entity = CurrentlySelected,
									type = CurrentlySelected.Data.Type.GetBaseType()
			                   });
		}

		/// <summary>
		/// Called when an entity is selected
		/// </summary>
		private void OnSelectedEntity(NSelectedEntity msg)
		{
			if(msg.entity == null)
				return;

			var go = msg.entity.GetGameObject();
			// The box is moved without parenting; if the piece were gone, go.transform would throw
			// before SetActive checks go.
			selectorBox.SetPosition(go.transform.position, false)
					   .SetActive(go != null)
					   .GetComponent<Animator>( anim => anim.SetTrigger("Spawn") );
		}

		/// <summary>
		/// Called when an entity is being deselected
		/// </summary>
		private void OnDeselectedEntity(NDeselectedEntity msg)
		{
			selectorBox.SetActive(false);

		}

		/// <summary>
		/// Called when the deselect message is received
		/// </summary>
		private void OnDeselectEntity(CDeselectEntity msg)
		{
			// The message is built with the old selection before it is cleared, so listeners learn
			// which piece was deselected.
			var deselected = new NDeselectedEntity(){entity = CurrentlySelected};
			CurrentlySelected = null;
			Messenger.Dispatch(deselected);
		}

		/// <summary>
		/// Called when level is loading
		/// </summary>
		private void OnLevelLoading(NLevelLoading msg)
		{
			// A new level lifts any selection limit.
			_limitSelectionTo = null;
			CurrentlySelected = null;
		}
		
		/// <summary>
		/// Called when the level has been unloaded
		/// </summary>
		private void OnLevelUnloading(NLevelUnloading msg)
		{
			selectorBox.SetActive(false);
		}

		/// <summary>
		/// Deselects the current entity
		/// </summary>
		private void DeselectEntity(IGameEntityBehaviour entity)
		{
			if(entity != CurrentlySelected && CurrentlySelected != null)
			{
				Messenger.Dispatch(new CDeselectEntity());
			}
		}

		/// <summary>
		/// This is where we receive the initial input message
		/// Player has clicked or tapped on screen!
		/// </summary>
		private void OnPointerClick(NPointerClick msg)
		{
			// A click on ground deselects; since it passes the clicked entity, a ground click that
			// carries the current selection keeps it.
			if(msg.gameObject.layer == LayerMask.NameToLayer("Ground"))
			{
				DeselectEntity(msg.entity);
				return;
			}

			if(msg.entity != null)
			{
				// byUser marks selections coming from clicks or taps.
				Messenger.Dispatch(new CSelectEntity(){ entity = msg.entity, byUser = true });
			}
		}

		public void Dispose ()
		{
			
		}
	}
}

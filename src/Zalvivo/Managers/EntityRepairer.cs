using UnityEngine;
using Zalvivo.Behaviours.Entities;
using Zalvivo.Interfaces;
using Zalvivo.Data;
using SollaVik;

namespace Zalvivo.Managers
{
	/// <summary>
	/// Keeps track of repairing entities
	/// </summary>
	public class EntityRepairer : System.IDisposable
	{
		/// <summary>
		/// Negative or 0 workers will stop the repairer
		/// </summary>
		private QCurrencyAvailable availableWorker;
		
		private CUpdateCurrency updateWorker;

		/// <summary>
		/// Static so GetRepairJob can work without an instance; building a second repairer replaces
		/// the pool and drops the jobs it held.
		/// </summary>
		private static ObjectPool<RepairJob> jobs;

		/// <summary>
		/// This dispatches messages and makes checks on what to do with the message
		/// </summary>
		public EntityRepairer ()
		{
			jobs = new ObjectPool<RepairJob>(5, true);
			jobs.Fill();
			// Despawning a job runs its finish step, both on completion and on level unload.
			jobs.OnDespawned = FinishRepairJob;

			availableWorker = new QCurrencyAvailable();
			availableWorker.type = CurrencyType.WORKER;

			updateWorker = new CUpdateCurrency();
			updateWorker.type = CurrencyType.WORKER;
			updateWorker.amount = 1;

			Messenger.AddListener<QRepairRequest>(OnRepairRequest);
			Messenger.AddListener<NLevelUnloading>(OnUnloadLevel);
		}
		
		/// <summary>
		/// Stops listening for repair requests and level unloads
		/// </summary>
		public void Dispose ()
		{
			Messenger.RemoveListener<QRepairRequest>(OnRepairRequest);
			Messenger.RemoveListener<NLevelUnloading>(OnUnloadLevel);
		}
		
		/// <summary>
		/// Updates all current jobs
		/// </summary>
		public void Update()
		{
			// Walks backwards because despawning removes jobs from Actives.
			for(int i = jobs.Actives.Count - 1; i >= 0; i--)
			{
				var job = jobs.Actives[i];
				job.remainingTime -= HyperTime.deltaTime;
				// Example: duration 4 with 1 remaining gives progress 0.75. A duration of 0 makes
				// this NaN, and NaN >= 1 is false.
				job.progress = 1 - job.remainingTime / job.duration;
				
				if(job.progress >= 1)
					jobs.Despawn(job);
			}
		}

		/// <summary>
		/// Returns whether or not a specified entity is repairing
		/// </summary>
		public bool IsRepairing(IGameEntityBehaviour entity)
		{
			for(int i = jobs.Actives.Count - 1; i >= 0; i--)
			{
				var job = jobs.Actives[i];
				if(job.entity == entity)
					return true;
			}
			return false;
		}
		
		/// <summary>
		/// Handles a new repair job
		/// </summary>
		private void OnRepairRequest(QRepairRequest request)
		{
			// The query is answered in place by its listener, which fills in amount.
			Messenger.Dispatch(availableWorker);

			if(availableWorker.amount < 1)
			{
				Messenger.Dispatch(new NNotEnoughCurrency(){ type = availableWorker.type });
				return;
			}

			updateWorker.mode = GenericStatus.SPEND;

			Messenger.Dispatch(updateWorker);

			// Give the entity a visual tag that marks it as being under construction
			request.entity.Data.Tags = request.entity.Data.Tags.AddTag(EntityTags.UNDER_CONSTRUCTION);

			var result = AddRepairJob(request.entity, request.duration);

			// May be null when the pool has no free job.
			request.job = result;
		}
		
		private RepairJob AddRepairJob(IGameEntityBehaviour entity, float duration)
		{
			RepairJob job = null;
			if(!jobs.Spawn(ref job))
				return null;

			job.duration = duration;
			job.remainingTime = duration;
			job.progress = 0;
			job.entity = entity;

			Messenger.Dispatch(new NRepairJobUpdated(){entity = entity, status = GenericStatus.BEGIN });

			return job;
		}
		
		/// <summary>
		/// Called when a repair job is finished
		/// </summary>
		private void FinishRepairJob(RepairJob job)
		{
			job.remainingTime = 0;

			var circuitEnt = job.entity.Data as ICircuitEntityDefinition;
			// Clears both BROKEN and UNDER_CONSTRUCTION in one step, and expects the piece's data
			// to be circuit data.
			job.entity.Data.Tags = circuitEnt.Tags.RemoveTag(EntityTags.BROKEN | EntityTags.UNDER_CONSTRUCTION);
			circuitEnt.On = true;

			// The worker goes back only if the piece is still active.
			if(job.entity.GetGameObject().activeSelf)
			{
				updateWorker.mode = GenericStatus.ADD;
				Messenger.Dispatch(updateWorker);
			}

			Messenger.Dispatch(new NRepairJobUpdated(){entity = job.entity, status = GenericStatus.END });
		}

		/// <summary>
		/// Returns number of repair jobs still in progress
		/// </summary>
		public int ActiveJobs
		{
			get { return jobs.Actives.Count; }
		}

		private void FinishAllRepairJobs()
		{
			for(int i = jobs.Actives.Count - 1; i >= 0; i--)
			{
				jobs.Despawn(jobs.Actives[i]);
			}
		}

		/// <summary>
		/// Returns a repair job associated with given entity. Returns null if no match is found.
		/// </summary>
		public static RepairJob GetRepairJob(IGameEntityBehaviour entity)
		{
			for(int i = jobs.Actives.Count - 1; i >= 0; i--)
			{
				var job = jobs.Actives[i];
				if(job.entity == entity)
					return job;
			}
			return null;
		}

		private void OnUnloadLevel(NLevelUnloading msg)
		{
			// Finishing on unload gives back the workers and clears the tags.
			FinishAllRepairJobs();
		}
	}
}

/*
 * Runs scoring for a level. On level load it resets its state, reads the level's score limits and
 * subscribes Update to the level manager's update event; on unload it resets again and
 * unsubscribes. Each Update raises or lowers progress from the frequency balance of all circuits.
 * It applies fixed penalties when consumers lack power or cables carry load tension. Stars come
 * from elapsed time, and the score comes from time and the number of cables built. The level is
 * won once progress reaches 1. A single reused score message carries progress, time, stars, score
 * and a localized hint chosen from connection, overload and frequency problems.
 */
using System;
using System.Collections.Generic;
using Zalvivo.Behaviours;
using Zalvivo.Behaviours.Entities;
using Zalvivo.Data;
using Zalvivo.Interfaces;
using UnityEngine;

namespace Zalvivo.Managers
{
	public class ScoreManager
	{
		private float progress;
		private float delta;
		private float currentTime;
		/// <summary>
		/// Progress gained per second at perfect frequency; Update recomputes it as 1 /
		/// perfectProgressTime.
		/// </summary>
		private float progressSpeed = 0.1f;

		private float overloadedPenalty = 0.0005f;
		private float unpoweredPenalty = 0.001f;
		private float perfectProgressTime = 30f;

		private int stars = 3;
		private float maxScore = 1000000f;
		/// <summary>
		/// Divides the level's resources penalty to give a penalty per built cable.
		/// </summary>
		private int availableResources = 10;
		private float minScore = 10000f; 
		private float resourcesPenalty = 0.2f;
		private float maxPenalty = 0.5f;
		
		/// <summary>
		/// Progress is split into this many audio steps, and a message is sent whenever the step
		/// index changes.
		/// </summary>
		private int progressAudios = 20;
		private NTriggerProgressAudio progressAudio = new NTriggerProgressAudio ();

		private NScoreUpdated scoreUpdated;
		private NGameOver gameOver;
		private NProgressUpdated progressUpdated;

		private List<IConsumer> consumers;
		private EntityManager entityManager;
		private ModuleRefs modules;
		private LevelManager levelManager;
		private bool isInLevel;
		private Level currentLevel;
		private float score; 
		private int resourcesBuilt;
		private int lastProgressAudio; 
		private List<CableBehaviour> cables;

		private CircuitCollection circuitColl;

		public ScoreManager (ModuleRefs modules)
		{
			this.modules = modules;
			this.entityManager = modules.entities;
			this.cables = new List<CableBehaviour> (50); 
			this.connectCount = new char[4];
			this.hints = new string[7];

			// The localized hint texts arrive through callbacks; hint 0 is later prefixed with the
			// count of unconnected consumers.
			SollaVik.Loc.Get (2010, (str) => { hints [0] = str; });
			SollaVik.Loc.Get (2011, (str) => { hints [1] = str; });
			SollaVik.Loc.Get (2012, (str) => { hints [2] = str; });
			SollaVik.Loc.Get (2013, (str) => { hints [3] = str; });
			SollaVik.Loc.Get (2014, (str) => { hints [4] = str; });
			SollaVik.Loc.Get (2015, (str) => { hints [5] = str; });
			SollaVik.Loc.Get (2016, (str) => { hints [6] = str; });

			this.curHint = 0; 
			this.prevHint = -1; 
			
			progress = 0;
			delta = 0;
			scoreUpdated = new NScoreUpdated()
			{
				progress = progress,
				delta = delta,
				isActive = isInLevel,
				time = currentTime,
				stars = stars,
				score = score,
				status = GenericStatus.NONE,
				hint = string.Empty
			};
			gameOver = new NGameOver();
			progressUpdated = new NProgressUpdated();
			consumers = new List<IConsumer>(20);

			levelManager = modules.level; 
			
			SollaVik.Messenger.AddListener<NLevelUnloading>(OnLevelUnloading);
			SollaVik.Messenger.AddListener<NLevelLoading>(OnLevelLoaded);
			SollaVik.Messenger.AddListener<NPlacedEntity>(OnBuildEntity);
		}

		private void OnLevelLoaded(NLevelLoading msg) {
			SollaVik.HyperTime.Start ();
			stars = 3;
			currentTime = 0;
			progress = 0;
			resourcesBuilt = 0;
			score = 0;
			isInLevel = true;
			scoreUpdated.progress = 0f;
			scoreUpdated.delta = 0f;
			scoreUpdated.isActive = isInLevel;
			scoreUpdated.time = currentTime;
			scoreUpdated.stars = stars;
			scoreUpdated.hint = string.Empty;
			
			SollaVik.Messenger.Dispatch(scoreUpdated);
			
			// Update runs only while subscribed here; it unsubscribes itself on a win, and
			// unloading removes it too.
			modules.level.OnUpdate += Update;
			scoreUpdated.isActive = true;
			
			currentLevel = levelManager.CurrentLevel;
			maxScore = currentLevel.levelData.maximumScore;
			minScore = currentLevel.levelData.minimumScore;
			maxPenalty = currentLevel.levelData.maximumPenalty; 
			// For example, a level resources penalty of 0.5 with 10 available resources gives 0.05
			// per built cable.
			resourcesPenalty = currentLevel.levelData.resourcesPenalty / availableResources; 
		}
		
		private void OnLevelUnloading(NLevelUnloading msg)
		{
			isInLevel = false;
			currentLevel = null;
			currentTime = 0;
			progress = 0;
			score = 0;
			scoreUpdated.progress = 0f;
			scoreUpdated.delta = 0f;
			scoreUpdated.isActive = isInLevel;
			scoreUpdated.time = currentTime;
			scoreUpdated.hint = string.Empty;
			SollaVik.Messenger.Dispatch(scoreUpdated);

			modules.level.OnUpdate -= Update;
		}

		private void OnBuildEntity(NPlacedEntity msg) {
			// Each placed entity whose base type is CABLE adds to the resources penalty in
			// calculateScore.
			if (EntityTypeHelper.GetBaseType (msg.entity.Data.Type) == EntityType.CABLE) { //in group CABLE.
				resourcesBuilt++; 
			}
		}
		
		public void Update()
		{
			if (currentLevel == null || !isInLevel || GameBehaviour.InEditMode || SollaVik.HyperTime.paused)
			{
				return; 
			}

			currentTime += SollaVik.HyperTime.deltaTime;
			perfectProgressTime = currentLevel.levelData.perfectProgressTime; 
			progressSpeed = 1 / perfectProgressTime;
			scoreUpdated.delta = 0f;

			//gather consumers
			consumers.Clear(); 
			entityManager.GetEntities<IConsumer>(ref consumers);

			// Power counts as missing when there are no consumers, or when any consumer has a
			// Ground set or is switched off; each such consumer is also counted as not connected.
			bool isPowered = consumers.Count > 0;
			int count = consumers.Count; 
			notConnectedCount = 0; 

			for (int i = 0; i < count; i++)
			{
				IConsumer consumer = consumers[i];
				if (consumer.Ground != null || !consumer.Data.On)  
				{
					isPowered = false;
					notConnectedCount++; 
				} 
			}

			int countedCircuits = 0;
			float hzOffset = 0f;
			bool perfectHz = true;
			bool hzOverProd = false; 
			bool hzUnderProd = false; 

			this.circuitColl = modules.circuitMonitor.GetCircuits(); 
			{
				int circuitCount = circuitColl.Count;
				
				for (int j = 0; j < circuitCount; ++j)
				{
					CircuitData circ = circuitColl[j];
					
					HzMonitor.HzBalanceStatus status = HzMonitor.GetStatus(circ.Hz);
				
					if (status == HzMonitor.HzBalanceStatus.Under || status == HzMonitor.HzBalanceStatus.Over)
						perfectHz = false; 
				
					// Each circuit's deviation from the perfect Hz is clamped to the allowed range
					// and halved; the absolute values are then averaged.
					float circuitOffset = Mathf.Clamp(circ.Hz - HzMonitor.perfectHz, HzMonitor.minHz - HzMonitor.perfectHz, HzMonitor.maxHz - HzMonitor.perfectHz) / 2f;
					
					if (circ.Hz < HzMonitor.underProduction)
					{
						hzUnderProd = true;
					}
					else if (circ.Hz > HzMonitor.overProduction)
					{
						hzOverProd = true;
					}
					
					hzOffset += Mathf.Abs(circuitOffset);
					countedCircuits++;
				}
			}

			int overloadedLinesAmount = OverloadedLines(); 
			bool overLoaded = overloadedLinesAmount > 0;
			
			if (countedCircuits > 0)
			{
				hzOffset /= countedCircuits;
			}
			else
			{
				hzOffset = 2f;
			}

			// Perfect frequency in every circuit, including when there are none, gives full speed.
			// Otherwise an average offset below 0.3 halts progress, and a larger offset reverses
			// it; for example, offset 0.5 at speed 0.1 gives -(0.2 * 1.42 * 0.1) = -0.0284 per
			// second.
			if (perfectHz)
			{
				delta = progressSpeed;
			}
			else
			{
				if (hzOffset < 0.3f)
				{
					delta = 0;
				}
				else
				{
					delta = -((hzOffset - 0.3f) * 1.42f * progressSpeed);
				}
			}

			if (delta > 0 && delta < progressSpeed / 3f)
			{
				delta = progressSpeed / 3f;
			}

			if (delta != 0)
			{
				delta *= SollaVik.HyperTime.deltaTime;
			}

			// The penalties are per frame and not scaled by deltaTime, and they replace smaller
			// losses. When a consumer is unpowered and a line is overloaded at once, the larger
			// unpowered loss of 0.001 stands, because -0.001 already fails the overload check.
			if (delta >= -unpoweredPenalty && !isPowered)
			{
				delta = -unpoweredPenalty;
			}

			if (delta >= -overloadedPenalty && overLoaded)
			{
				delta = -overloadedPenalty;
			}

			// This sets delta to exactly -progress, so progress stops at 0 instead of going
			// negative.
			if(progress + delta < 0)
			{
				delta -= progress + delta;
			}

			progress += delta;

			if(delta != 0)
			{
				progressUpdated.delta = delta;
				progressUpdated.value = progress;
				SollaVik.Messenger.Dispatch(progressUpdated);
			}

			// Stars drop from 3 to 2 once time passes threeStarTime, and to 1 after twoStarTime.
			if (currentTime <= currentLevel.levelData.threeStarTime)
			{
				stars = 3;
			}
			else if (currentTime <= currentLevel.levelData.twoStarTime)
			{
				stars = 2;
			}
			else
			{
				stars = 1;
			}

			score = calculateScore(); 

			// A win clamps progress to 1, stops updates, pauses hyper time and sends the game-over
			// message with the final time, stars and score.
			if(progress >= 1f)
			{
				progress = 1;
				modules.level.OnUpdate -= Update;
				SollaVik.HyperTime.Pause();

				gameOver.time = currentTime;
				gameOver.status = GenericStatus.WON;
				gameOver.stars = stars;
				gameOver.score = score;
				SollaVik.Messenger.Dispatch(gameOver);
			}
			
			scoreUpdated.progress = progress;
			scoreUpdated.delta = delta;
			scoreUpdated.time = currentTime;
			scoreUpdated.stars = stars;
			scoreUpdated.score = score;

			//progress audio
			int progAudSeq = Mathf.FloorToInt (progress * progressAudios);
			if (progAudSeq != lastProgressAudio) {
				progressAudio.value = progress;
				progressAudio.sequence = progAudSeq;
				progressAudio.sequenceMax = progressAudios;
				progressAudio.sequenceDelta = progAudSeq - lastProgressAudio; 

				SollaVik.Messenger.Dispatch (progressAudio);

				lastProgressAudio = progAudSeq; 
			}

			//hints
			if (this.notConnectedCount > 1) //more than 1 module or resource is not properly connected anymore
			{ 
				this.curHint = 0; 
			} 
			else if (this.notConnectedCount == 1) //exactly 1 module or resource is not properly connected anymore
			{ 
				this.curHint = 1;
			} 
			else if (overloadedLinesAmount == 1) //1 line is overloaded
			{
				this.curHint = 2; 
			} 
			else if (overLoaded) //more than 1 line is overloaded
			{ 
				this.curHint = 3;
			} 
			else if (hzUnderProd && hzOverProd) //under and overproduction 
			{
				this.curHint = 4; 
			} 
			else if (hzUnderProd) //underproduction 
			{
				this.curHint = 5; 
			} 
			else if (hzOverProd) //overproduction 
			{ 
				this.curHint = 6; 
			} 
			else //no reason to show hints
			{
				this.curHint = -1;
			}

			// The hint text is rebuilt only when the chosen hint changes, so the count prefix of
			// hint 0 is refreshed only on entering that hint.
			if (this.curHint != this.prevHint) {
				AddHint();
			}

			SollaVik.Messenger.Dispatch(scoreUpdated);
		}

		private uint notConnectedCount;
		private void AddHint()
		{
			string str = string.Empty; 
			
			if (this.curHint == 0) {
				// The count is written right-aligned into 4 characters with null characters
				// padding the front, and the hint text follows it.
				this.ConvertToChars(this.notConnectedCount, this.connectCount);
				System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder(string.Empty, 60); 
				
				stringBuilder.Append (this.connectCount).Append (this.hints [this.curHint]);
				
				str = stringBuilder.ToString (); 
				stringBuilder = null; 
			} else if (this.curHint >= 0) {
				str = this.hints [this.curHint]; 
			}

			scoreUpdated.hint = str;
			this.prevHint = this.curHint;
		}

		/// <summary>
		/// Fills the buffer with null characters, then writes the decimal digits of value backwards
		/// from its last slot; zero is written as "0" in the first slot instead.
		/// </summary>
		private char[] ConvertToChars(uint value, char[] buffer) {
			int index = 0; //pointer, needs to start at value 0 in the input array
			int size = buffer.Length;
			
			for(int i = 0; i < size; i++) {
				buffer[i] = (char)0;
			}

			if (value == 0) //return "0" in char-array
			{
				buffer[index] = '0';
				return buffer;
			}

			int place = index + size - 1; //offset the end-value to the actual end of input array
			int endPlace = place; //save it for later

			do //convert every number to char
			{
				buffer[place] = (char)('0' + value % 10);
				value /= 10;
				place--; //switch from end position towards starting position
				
			} while (value != 0); //repeat till the value is 0

			return buffer;
		}

		/// <summary>
		/// Counts decimal digits and gives 1 for zero; for example, 120 gives 3.
		/// </summary>
		private int CountDigits(uint value)
		{
			int count = 0;

			do
			{
				count++;
				value /= 10;
			} while (value >= 1); //repeat till the value is 0

			return count;
		}

		private char[] connectCount;
		private string[] hints;
		private int curHint;
		private int prevHint;

		/// <summary>
		/// Counts every cable whose load tension is above zero, not only those tagged OVERLOADED.
		/// </summary>
		public int OverloadedLines()
		{
			cables.Clear();
			entityManager.GetEntities<CableBehaviour>(ref cables);

			int overloadedCables = 0;
			for (int i = 0, n = cables.Count; i < n; i++)
			{
				if (cables [i].LoadTension > 0)
				{
					overloadedCables++;
				}
			}
			return overloadedCables;
		}

		private float calculateScore() { 
			float twoStar = currentLevel.levelData.twoStarTime * 2; //don't get tired by manually changing this twice in game.
			// The time score falls linearly from maxScore at 0 seconds to minScore at twice
			// twoStarTime, and the resources factor then scales it. For example, with a max of
			// 1,000,000, a min of 10,000, a twoStarTime of 60 and 30 seconds elapsed, the time
			// score is 0.75 * 990,000 + 10,000 = 752,500. Three cables at 0.05 each leave 85%,
			// giving 639,625.
			float timeScore = ((1f - Mathf.Clamp01 (currentTime / twoStar)) * (maxScore - minScore)) + minScore; 
			float resourcesScore = 1 - Mathf.Clamp (resourcesBuilt * resourcesPenalty, 0, maxPenalty);

			float newScore = Mathf.Clamp (timeScore * resourcesScore, 0, maxScore);

			return Mathf.Floor (newScore);
		}
		
		public float Progress
		{
			get { return progress; }
		}
		
		public float ProgressDelta
		{
			get { return delta; }
		}

		public float Score {
			get {
				return score; 
			}
		}

		public float Time
		{
			get { return currentTime; }
		}
		
		/// <summary>
		/// Fixed at 3, the same star count restored on every level load.
		/// </summary>
		public int MaxStars
		{
			get { return 3; }
		}
	}
}

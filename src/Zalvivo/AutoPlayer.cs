/*
 * Plays one level automatically through Messenger commands. Setup stores the module refs and loads
 * the level; each level load starts a coroutine chain placing one cable per second along two
 * hard-coded paths, then sets the producer at (17, 19) to ProductionPercentage 0.6. Game over
 * reloads the level after three seconds with the build cursors reset; an overload closes the event
 * card after three seconds.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

using Zalvivo.Data;
using Zalvivo.Sim;
using SollaVik;

namespace Zalvivo
{
    public class AutoPlayer : MonoBehaviour
    {
        /// <summary>
        /// start is the first cable's neighbour cell, line the cable cells in order, end an offset
        /// added to the last cell for its final connection.
        /// </summary>
        private class Line
        {
            public Point start;
            public Point[] line;
            public Point end;
        }

        private AutoPlayer.Line[] lines;
        /// <summary>
        /// Build cursor into lines and the current line's cells; advanced in BuildLine, reset in
        /// RestartLevel.
        /// </summary>
        private int curLine;
        private int curCable;
        private ModuleRefs mods;
        private String levelName;
        /// <summary>
        /// Latest step of the build chain, kept so a new level load can stop it.
        /// </summary>
        private IEnumerator building;

        public AutoPlayer()
        {
        }

        void Awake()
        {
            levelName = "20_puzzle3";
            curCable = 0;
            curLine = 0;
            lines = new Line[2]
            {
                new Line(),
                new Line()
            };

            lines[0].start = new Point(17, 19); lines[0].end = Point.right;
            lines[0].line = new Point[] {
                new Point(18, 19), new Point(18, 18), new Point(19, 18), new Point(19, 19), new Point(20, 19), new Point(20, 18), new Point(21, 18), new Point(21, 19)
            };

            lines[1].start = new Point(22, 19); lines[1].end = Point.up;
            lines[1].line = new Point[] {
                new Point(22, 18), new Point(22, 17), new Point(21, 17), new Point(20, 17), new Point(19, 17), new Point(18, 17), new Point(17, 17), new Point(17, 18)
            };


            Messenger.AddListener<NSetupComplete>(OnSetupComplete);
            Messenger.AddListener<NLevelLoaded>(OnLevelLoaded);
            Messenger.AddListener<NBreakDownEntity>(OnOverload);
            Messenger.AddListener<NGameOver>(OnGameOver);
        }

        void OnGameOver(NGameOver msg)
        {
            CoroutineHelper.instance.StartCoroutine(RestartLevel());
        }

        IEnumerator RestartLevel()
        {

            yield return new WaitForSeconds(3f);
            curCable = 0;
            curLine = 0;

            CLoadLevel lev = new CLoadLevel(levelName);
            lev.type = GenericStatus.CURRENT;
            lev.showPauseMenu = false;
            Messenger.Dispatch(lev);
        }

        void OnOverload(NBreakDownEntity msg)
        {
            // Each overload schedules its own close.
            CoroutineHelper.instance.StartCoroutine(CloseEventCard());
        }

        IEnumerator CloseEventCard()
        {

            yield return new WaitForSeconds(3f);

            Messenger.Dispatch(new CCloseEventCard());
        }

        void OnLevelLoaded(NLevelLoaded msg)
        {
            CToggleCableButton mes = new CToggleCableButton();
            mes.type = CurrencyType.TRANSMISSION_TOWER_SMALL;
            mes.hide = false;
            Messenger.Dispatch(mes);

            // A chain still running from before the reload is stopped, so only one builds.
            if (building != null) CoroutineHelper.instance.StopCoroutine(building);
            CoroutineHelper.instance.StartCoroutine(building = BuildLine());
        }

        IEnumerator BuildLine()
        {
            yield return new WaitForSeconds(1f);

            Line line = lines[curLine];

            var curCoord = line.line[curCable];
            Zalvivo.Interfaces.ICircuitEntityBehaviour neighbour = null;
            // The first cable uses line.start as its neighbour; later ones use the previous cell.
            var nCoord = curCable == 0 ? line.start : line.line[curCable - 1];

            mods.entities.GetEntityAt<Zalvivo.Interfaces.ICircuitEntityBehaviour>(nCoord, out neighbour);

            Messenger.Dispatch(new CAddEntity()
            {
                type = EntityType.CABLE | EntityType.SMALL
                ,coord = curCoord
                ,neighbour = neighbour
            });

            Zalvivo.Interfaces.ICircuitEntityBehaviour added = null;
            // Assumes the CAddEntity handler adds the cable before Dispatch returns.
            mods.entities.GetEntityAt<Zalvivo.Interfaces.ICircuitEntityBehaviour>(curCoord, out added);

            if (curCable == line.line.Length - 1)
            {
                Messenger.Dispatch(new CConnectCable()
                {
                    mode = GenericStatus.CONNECT
                    ,coord = curCoord + line.end
                    ,entity = added
                });
            }

            curCable++;
            if (curCable >= line.line.Length)
            {
                curCable = 0;
                curLine++;
            }

            // Each step starts the next as a new coroutine and records it in building.
            if (curLine < lines.Length)
            {
                CoroutineHelper.instance.StartCoroutine(building = BuildLine());
            }
            else
            {
                CoroutineHelper.instance.StartCoroutine(building = IncreaseProduction());
            }

        }

        IEnumerator IncreaseProduction()
        {
            yield return new WaitForSeconds(1f);

            Zalvivo.Behaviours.Entities.ProducerBehaviour prod = null;

            if (mods.entities.GetEntityAt<Zalvivo.Behaviours.Entities.ProducerBehaviour>(17f, 19f, out prod))
            {
                prod.Data.ProductionPercentage = 0.6f;
            }
        }

        void OnSetupComplete(NSetupComplete msg)
        {
            // Set before any BuildLine runs, which reads mods.entities.
            mods = msg.modules;
            msg.modules.level.Load(levelName);
        }

    }
}

/*
 * Sweeps a tornado prefab in a straight line between two tiles over tornadoDuration seconds,
 * breaking the circuit entity on each tile it passes. Init derives the one-tile step and the
 * seconds between breakdowns. Activate spawns the prefab at the start tile, sets a world-space
 * velocity and joins the event manager's update list. After the last tile, Update stops the
 * particles and starts a four-second coroutine ending in StopTornado, which a level unload can
 * also reach. StopTornado unregisters, destroys the prefab and drops the unload listener.
 */
using Zalvivo;
using Zalvivo.Data;
using Zalvivo.Events;
using FullSerializer;
using SollaVik;
using Zalvivo.Managers;
using System.Collections;
using Zalvivo.Interfaces;
using UnityEngine;
using Zalvivo.Sim;

namespace Assets.Scripts.EventSystem.Events
{
    [fsObject(MemberSerialization = fsMemberSerialization.OptIn)]
    public class TornadoEvent : EventBase, IUpdateableEvent
    {
        [UnityEngine.SerializeField]
        public Point fromTile;
        [UnityEngine.SerializeField]
        public Point toTile;
        [UnityEngine.SerializeField]
        public float tornadoDuration = 5f;
        [UnityEngine.SerializeField]
        public float BreakdownDuration = 5f;
        private float timer = 0f;

        private GameObject tornado;
        private Point currentTile;
        private Point deltaPoint;
        private float interval;
        private Vector3 deltaPosition;
        private bool tornadoDone;
        private IEnumerator fade;

        public override void Init(ModuleRefs modules, TimeLineEntry entry = null)
        {
            base.Init(modules, entry);
            timer = 0f;
            // The two tiles must share a column or a row. Example: from (2,3) to (2,7) with
            // duration 5 gives a step of (0,1) and an interval of 5 / 4 = 1.25 s. Equal tiles give
            // a zero step and an infinite interval, so only the start tile breaks.
            if (this.fromTile.x == this.toTile.x)
            {
                deltaPoint = new Point(0, System.Math.Sign(toTile.y - fromTile.y));
                this.interval = tornadoDuration / Mathf.Abs(toTile.y - fromTile.y);
            }
            else if (fromTile.y == toTile.y)
            {
                deltaPoint = new Point(System.Math.Sign(this.toTile.x - fromTile.x), 0);
                this.interval = tornadoDuration / Mathf.Abs(toTile.x - fromTile.x);
            }
            else
            {
                D.Err("tornado tiles not in line");
            }
        }
        
        public override void Activate()
        {
            tornado = Object.Instantiate(ResourceManager.LoadPrefab("Tornado"));
            Messenger.AddListener<NLevelUnloading>(StopTornado);

            var pos = tornado.transform.position;
            modules.level.CurrentLevel.grid.ConvertRealCoordToWorldSpace(fromTile.x, fromTile.y, ref pos);
            tornado.transform.position = pos;
            tornado.SetActive(true);

            tornadoDone = false;
            // The world offset from the start tile to the end tile is divided by the duration,
            // giving a per-second velocity that brings the prefab to the end tile after
            // tornadoDuration seconds.
            modules.level.CurrentLevel.grid.ConvertRealCoordToWorldSpace(toTile.x, toTile.y, ref deltaPosition);
            deltaPosition -= pos;
            deltaPosition /= tornadoDuration;
            this.currentTile = fromTile;
            this.modules.eventManager.AddToUpdate(this);
        }

        void BreakDown(Point tile)
        {
            Zalvivo.Interfaces.ICircuitEntityBehaviour tileEntity;
            this.modules.entities.GetEntityAt(tile, out tileEntity);
            if (tileEntity == null)
                return;
            tileEntity.Data.Tags = TagsUtil.AddTag(tileEntity.Data.Tags, EntityTags.BROKEN);
            Messenger.Dispatch(new QRepairRequest()
            {
                entity = tileEntity,
                duration = BreakdownDuration
            });
        }

        public void Update(float deltaTime)
        {
            if(tornado == null)
                return;
            // Movement runs before the done check, so the prefab keeps drifting past the end tile
            // during the four-second fade.
            tornado.transform.position += deltaPosition * deltaTime;

            if (tornadoDone) return;
            timer -= deltaTime;
            // timer starts at 0, so the start tile breaks on the first update, and after that one
            // tile breaks per interval. In the example above, tiles break at about 0, 1.25, 2.5,
            // 3.75 and 5 s, matching the prefab's arrival at the end tile.
            if (timer <= 0f)
            {
                timer += interval;
                this.BreakDown(this.currentTile);
                if (this.currentTile == this.toTile)
                {
                    fade = DestroyPrefab();
                    CoroutineHelper.instance.StartCoroutine(fade);
                    foreach (var _ps in tornado.GetComponentsInChildren<ParticleSystem>())
                    {
                        _ps.Stop();
                    }
                    tornadoDone = true;
                }
                this.currentTile += this.deltaPoint;
            }
        }
        
        IEnumerator DestroyPrefab()
        {
            yield return new WaitForSeconds(4f);
            StopTornado();
        }

        void StopTornado(NLevelUnloading msg)
        {
            StopTornado();
        }

        void StopTornado()
        {
            modules.eventManager.RemoveFromUpdate(this);
            Object.Destroy(this.tornado);
            if (fade != null)
                CoroutineHelper.instance.StopCoroutine(fade);
            Messenger.RemoveListener<NLevelUnloading>(StopTornado);
        }
    }
}

/*
 * Keeps prefilled pools of star, flying-star and puzzle objects, each under its own child holder
 * made in Awake, and hands them out reparented to the caller's transform.
 */
using SollaVik;
using UnityEngine;

namespace Zalvivo.NodeMenu
{
    public class NodeMapPools : MonoBehaviour
    {
        private ObjectPool<GameObject> starPool;
        private ObjectPool<GameObject> starAnimPool;
        private ObjectPool<GameObject> puzzlePool;

        private Transform starParent;
        private Transform starAnimParent;
        private Transform puzzleParent;

        [SerializeField]
        private GameObject starPrefab;
        [SerializeField]
        private GameObject starAnimPrefab;
        [SerializeField]
        private GameObject puzzlePrefab;

        private void Awake()
        {
            starParent = GOAssembler.Create().SetName("StarPool").SetParent(transform, true).transform;
            starAnimParent = GOAssembler.Create().SetName("StarAnimPool").SetParent(transform, true).transform;
            puzzleParent = GOAssembler.Create().SetName("PuzzlePool").SetParent(transform, true).transform;

            // The pools hold 50, 6 and 16 objects and are filled up front in Awake, so the prefabs
            // must be assigned before this object wakes.
            starPool = new ObjectPool<GameObject>(starParent, starPrefab, 50, true);
            starPool.Fill();
            starAnimPool = new ObjectPool<GameObject>(starAnimParent, starAnimPrefab, 6, true);
            starAnimPool.Fill();
            puzzlePool = new ObjectPool<GameObject>(puzzleParent, puzzlePrefab, 16, true);
            puzzlePool.Fill();
        }

        public GameObject SpawnStar(Transform parent)
        {
            GameObject go = null;
            starPool.Spawn(ref go);
            // Assigning transform.parent keeps the world position, so a star stays where the pool
            // left it until the caller moves it.
            go.transform.parent = parent;
            return go;
        }

        public GameObject SpawnStarAnim(Transform parent)
        {
            GameObject go = null;
            starAnimPool.Spawn(ref go);
            go.transform.parent = parent;
            return go;
        }

        public GameObject SpawnPuzzle(Transform parent)
        {
            GameObject go = null;
            puzzlePool.Spawn(ref go);
            go.transform.parent = parent;
            // Puzzles, unlike stars, are snapped to the new parent's origin.
            go.transform.localPosition = Vector3.zero;
            return go;
        }
    }
}

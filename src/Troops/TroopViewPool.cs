/*
 * Hands out MarchViewControler objects from a GameObjectPool built on the TroopView prefab.
 * CreateTroopViews must run first to build the root objects and initialize the pool. GetTroopView
 * then takes an object and resets it, and ReleaseTroopView gives it back.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Collections;


namespace Troops
{
    public class TroopViewPool
    {

        /// <summary>
        /// Initial capacity of the list and queue, and the number of views CreateViews makes.
        /// </summary>
        public const int MAX_TROOP_VIEW_COUNT = 10;

        public GameObject TroopsRoot;

        private GameObject _troopViewPrefab;
        private GameObject _troopsPoolRoot;

        private List<MarchViewControler> _troopViewList = new List<MarchViewControler>(MAX_TROOP_VIEW_COUNT);
        private Queue<MarchViewControler> _troopViewQueue = new Queue<MarchViewControler>(MAX_TROOP_VIEW_COUNT);
        private GameObjectPool _pool = new GameObjectPool();
        /// <summary>
        /// Only the first call does any work, because TroopsRoot guards it.
        /// </summary>
        public void CreateTroopViews(Transform root)
        {
            if (TroopsRoot == null)
            {
                TroopsRoot = new GameObject("TroopsRoot");
                TroopsRoot.transform.parent = root;
                _troopsPoolRoot = new GameObject("TroopsPoolRoot");
                _troopsPoolRoot.transform.parent = TroopsRoot.transform;
                _troopViewPrefab = AssetManager.Instance.HandyLoad("Prefab/TroopModels/TroopView", null) as GameObject;
                _pool.Initialize(_troopViewPrefab, _troopsPoolRoot);
            }
        }

        /// <summary>
        /// Instantiates the prefab separately into the list and queue as inactive, initialized
        /// views; GetTroopView draws from _pool rather than these.
        /// </summary>
        private void CreateViews()
        {

            for (int i = 0; i < MAX_TROOP_VIEW_COUNT; i++)
            {
                GameObject go = UnityEngine.Object.Instantiate(AssetManager.Instance.HandyLoad("Prefab/TroopModels/TroopView", null)) as GameObject;
                go.name = string.Format("TroopView{0}", _troopViewList.Count);
                go.transform.parent = TroopsRoot.transform;
                MarchViewControler troopView = go.GetComponent<MarchViewControler>();
                troopView.Init();
                _troopViewList.Add(troopView);
                _troopViewQueue.Enqueue(troopView);
                go.gameObject.SetActive(false);
            }

        }

        /// <summary>
        /// uid is ignored. The controller is reset to hidden and activated under TroopsRoot.
        /// </summary>
        public MarchViewControler GetTroopView(long uid = 0)
        {
            GameObject go = _pool.AddChild(TroopsRoot);
            MarchViewControler controller = go.GetComponent<MarchViewControler>();
            controller.Init();
            controller.gameObject.SetActive(true);
            return controller;
        }

        public void Clear()
        {
            _pool.Clear();
        }

        /// <summary>
        /// Returns the object to the pool without touching the controller's own state.
        /// </summary>
        public void ReleaseTroopView(MarchViewControler discardView)
        {
            _pool.Release(discardView.gameObject);
        }

        /// <summary>
        /// Empties only the list and queue; the pool is emptied by Clear.
        /// </summary>
        public void Dispose()
        {
            _troopViewQueue.Clear();
            _troopViewList.Clear();
        }
    }
}

/*
 * One node of a three-level category tree for the trading hall. A level-1 or level-2 node with a
 * child table builds its children from pooled copies of a prefab when opened and releases them
 * when closed. Each node holds its level, id and parent. A click at any level is reported through
 * the OnCurrentCatalogClicked of its level-1 ancestor, so one listener on the top nodes hears
 * every level. Layout changes walk up the parent chain, so each enclosing table repositions.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class TradingHallCatalog : MonoBehaviour
    {
        #region Variables

        [SerializeField]
        private UILabel _catalogName;

        [SerializeField]
        private UISprite _catalogSprite;
        
        [SerializeField]
        private UISprite _catalogArrowSprite;

        /// <summary>
        /// Set in the inspector, or by GenerateCatalogSlot for nodes created at run time.
        /// </summary>
        [SerializeField]
        private TradingHallCatalog _parentCatalog;

        [SerializeField]
        private UITable _subcatalogTable;

        [SerializeField]
        private GameObject _subcatalogItemPrefab;

        [SerializeField]
        private GameObject _subcatalogItemRoot;

        private int _catalogLevel;

        private int _catalogId;

        /// <summary>
        /// Open state, flipped on each click and false at first.
        /// </summary>
        private bool _catalogClicked;

        public Action<TradingHallCatalog> OnCurrentCatalogClicked;

        /// <summary>
        /// Children keyed by their position in the config list. Skipped ids leave gaps in the keys.
        /// </summary>
        private readonly Dictionary<int, TradingHallCatalog> _catalogItemDict = new Dictionary<int, TradingHallCatalog>();

        /// <summary>
        /// Highlight applied by SetNameColor; ResetNameColor restores _catalogOriginColor.
        /// </summary>
        private readonly Color _catalogClickColor = new Color(0.92156863f, 0.5372549f, 0.0f);

        private Color _catalogOriginColor;

        private readonly GameObjectPool _itemPool = new GameObjectPool();

        public int CatalogLevel
        {
            get { return _catalogLevel; }
        }

        public int CatalogId
        {
            get { return _catalogId; }
        }

        public TradingHallCatalog ParentCatalog
        {
            get { return _parentCatalog; }
        }

        /// <summary>
        /// Level-3 nodes have no children, so they always report unfolded. Other levels stay folded
        /// until clicked open.
        /// </summary>
        public bool Folded
        {
            get
            {
                if (CatalogLevel == 3)
                    return false;

                return !_catalogClicked;
            }
        }
        #endregion

        #region Interface

        public void SetData(int catalogLevel, int catalogId)
        {
            _catalogLevel = catalogLevel;

            _catalogId = catalogId;

            // The label's current color becomes the one ResetNameColor restores. Black is stored
            // as white instead.
            _catalogOriginColor = _catalogName.color;

            if (_catalogOriginColor == Color.black)
                _catalogOriginColor = Color.white;

            UpdateUI();
        }

        #endregion

        #region UI Handlers

        public void OnCatalogClicked()
        {
            _catalogClicked = !_catalogClicked;

            if (_catalogArrowSprite != null)
                _catalogArrowSprite.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, _catalogClicked ? -90f : 0f));
	        	
            // Without a child table the node only toggles its state and arrow. Closing a node
            // frees its children.
            if (_catalogClicked && _subcatalogTable != null)
            {
                GenerateSubCatalog();
            }
            else
            {
                ClearCatalogData();
            }

            // Repositions this table first, then each ancestor's, because a change in size here
            // moves the rows above it.
            RepositionCatalog();

            // Raised on closing as well as opening. Listeners get the clicked node itself and can
            // read its level and Folded state.
            switch (_catalogLevel)
            {
                case 1:
                    if (OnCurrentCatalogClicked != null)
                        OnCurrentCatalogClicked(this);
                    break;

                case 2:
                    if (_parentCatalog != null && _parentCatalog.OnCurrentCatalogClicked != null)
                        _parentCatalog.OnCurrentCatalogClicked(this);
                    break;

                case 3:
                    if (_parentCatalog != null && _parentCatalog.ParentCatalog != null && _parentCatalog.ParentCatalog.OnCurrentCatalogClicked != null)
                        _parentCatalog.ParentCatalog.OnCurrentCatalogClicked(this);
                    break;
            }
        }

        public void ResetNameColor()
        {
            // Skips colors with zero alpha, such as the default value held before SetData runs.
            if (_catalogOriginColor.a > 0)
                _catalogName.color = _catalogOriginColor;
        }

        public void SetNameColor()
        {
            _catalogName.color = _catalogClickColor;
        }
        #endregion

        #region Privates

        private void UpdateUI()
        {
            switch (_catalogLevel)
            {
                case 1:
                    var catalog1 = ConfigManager.inst.DB_ExchangeHallSort1.Get(_catalogId);
                    if (catalog1 != null)
                    {
                        _catalogName.text = catalog1.Name;

                        if (_catalogSprite != null)
                            _catalogSprite.spriteName = catalog1.SpriteName;
                            
                    }
                    
                    break;

                case 2:
                    var catalog2 = ConfigManager.inst.DB_ExchangeHallSort2.Get(_catalogId);
                    if (catalog2 != null)
                    {
                        _catalogName.text = catalog2.Name;
                        if (_catalogSprite != null)
                            _catalogSprite.spriteName = catalog2.SpriteName;
                    }
                    break;

                case 3:
                    var catalog3 = ConfigManager.inst.DB_ExchangeHallSort3.Get(_catalogId);
                    if (catalog3 != null)
                    {
                        _catalogName.text = catalog3.Name;
                        if (_catalogSprite != null)
                            _catalogSprite.spriteName = catalog3.SpriteName;
                    }
                    break;
            }

        }

        private void ClearCatalogData()
        {
            foreach (var catalog in _catalogItemDict)
            {
                var go = catalog.Value.gameObject;
                go.SetActive(false);
                _itemPool.Release(go);
            }

            _catalogItemDict.Clear();

            _itemPool.Clear();
        }

        public void RepositionCatalog()
        {
            if (_subcatalogTable != null) 
            {
                _subcatalogTable.repositionNow = true;
                _subcatalogTable.Reposition();
            }
            if (_parentCatalog != null)
                _parentCatalog.RepositionCatalog();
        }

        private TradingHallCatalog GenerateCatalogSlot(int catalogLevel, int catalogId)
        {
            // Initialize runs before each AddChild with the same prefab and root.
            _itemPool.Initialize(_subcatalogItemPrefab, _subcatalogItemRoot);
            var go = _itemPool.AddChild(_subcatalogTable.gameObject);
            NGUITools.SetActive(go, true);
            var script = go.GetComponent<TradingHallCatalog>();
            // Links the child to this node so that its click events and reposition calls travel up
            // the tree.
            script._parentCatalog = this;
            script.SetData(catalogLevel, catalogId);

            return script;
        }

        private void GenerateSubCatalog()
        {
            ClearCatalogData();

            List<int> subcatalogList = null;

            switch (_catalogLevel)
            {
                case 1:
                    // Level-1 children are looked up by this node's id. Level-2 children need both
                    // the parent's id and this one, and level 3 gets no list.
                    subcatalogList = ConfigManager.inst.DB_ExchangeHall.GetCatalog2List(_catalogId);
                    break;

                case 2:
                    if (_parentCatalog != null)
                        subcatalogList = ConfigManager.inst.DB_ExchangeHall.GetCatalog3List(_parentCatalog.CatalogId, _catalogId);
                    break;
            }

            if (subcatalogList != null)
            {
                for (var i = 0; i < subcatalogList.Count; i++)
                {
                    // Ids of 0 or less are skipped, but the index i still counts them.
                    if (subcatalogList[i] > 0) {
                        var subcatalog = GenerateCatalogSlot(_catalogLevel + 1, subcatalogList[i]);
                        _catalogItemDict.Add(i, subcatalog);
                    }
                }
            }
        }
        #endregion
    }

/*
 * Shows a dialog listing artifacts and their holders, plus a mini map with a pin for each held
 * artifact that has coordinates. OnShow takes an ArrayList of Hashtables from its parameter,
 * Decode turns it into ArtifactItemInfo entries, and UpdateUI builds both the pooled list rows
 * (ArtifactSlotItemRenderer) and the cloned map pins from that one list. ClearData tears down both
 * rows and pins, and it runs from ShowArtifactContent as well as OnHide, so the list must be built
 * before the pins. Raw map coordinates are scaled to the mini map texture's pixel size.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Collections;
using DB;
using UI;


public class ArtifactDlg : Dialog
{
    public UITexture artifactPrefab;
    public UITexture miniMapTexture;
    public UIScrollView scrollView;
    public UIGrid grid;
    public GameObject itemPrefab;
    public GameObject itemRoot;

    /// <summary>
    /// Rows keyed by their index in _artifactInfoList; ClearData empties this before each rebuild,
    /// so Add never meets an existing key.
    /// </summary>
    private Dictionary<int, ArtifactSlotItemRenderer> itemDict = new Dictionary<int, ArtifactSlotItemRenderer>();
    private GameObjectPool itemPool = new GameObjectPool();

    /// <summary>
    /// Map extents that turn a tile coordinate into a 0 to 1 fraction of the mini map; for example,
    /// mapX 640 gives 640 / 1279 ≈ 0.50.
    /// </summary>
    private const float MAP_COORDINATE_LENGTH_X = 1279.0f;
    private const float MAP_COORDINATE_LENGTH_Y = 2559.0f;

    public class Parameter : Dialog.DialogParameter
    {
        public ArrayList artifactData;
    }

    public class ArtifactItemInfo
    {
        public int artifactId;
        public long ownerUid;
        public string ownerName;
        public int mapX;
        public int mapY;
        public bool isInHomeKingdom = true;

        public ArtifactItemInfo(int artifactId, long ownerUid, string ownerName, int mapX, int mapY, int currentKingdom)
        {
            this.artifactId = artifactId;
            this.ownerUid = ownerUid;
            this.ownerName = ownerName;
            this.mapX = mapX;
            this.mapY = mapY;
            // A negative kingdom, such as Decode's starting value of -1, counts as home; any other
            // value is home only when it equals the player's own world id.
            this.isInHomeKingdom = (currentKingdom < 0) || (currentKingdom == PlayerData.inst.userData.world_id);
        }

        public string ArtifactImagePath
        {
            get
            {
                // Ids of zero or below, and ids with no config entry, yield an empty path.
                if (artifactId > 0)
                {
                    var _artifactInfo = ConfigManager.inst.DB_Artifact.Get(artifactId);
                    if (_artifactInfo != null)
                        return _artifactInfo.ImagePath;
                }
                return string.Empty;
            }
        }
    }


    private List<ArtifactItemInfo> _artifactInfoList = new List<ArtifactItemInfo>();
    /// <summary>
    /// Kept across shows: if OnShow gets no Parameter, the data from the previous show is decoded
    /// again.
    /// </summary>
    private ArrayList _artifactData;
    /// <summary>
    /// Pins cloned from artifactPrefab onto the mini map; ClearData destroys them rather than
    /// pooling them.
    /// </summary>
    private List<GameObject> _miniMapArtifacts = new List<GameObject>();

    public override void OnShow(UIControler.UIParameter orgParam)
    {
        base.OnShow(orgParam);

        var parameter = orgParam as Parameter;
        if (parameter != null)
            _artifactData = parameter.artifactData;

        // The pool must be ready before UpdateUI, because CreateItemRenderer draws rows from it.
        itemPool.Initialize(itemPrefab, itemRoot);
        Decode(_artifactData);
        UpdateUI();
    }

    public override void OnHide(UIControler.UIParameter orgParam)
    {
        base.OnHide(orgParam);
        ClearData();
    }

    private void UpdateUI()
    {
        // Order matters: ShowArtifactContent starts with ClearData, which also destroys map pins,
        // so drawing the map first would erase it again.
        ShowArtifactContent();
        ShowArtifactMapContent();
    }

    private void ShowArtifactContent()
    {
        ClearData();
        if (_artifactInfoList != null)
        {
            for (int i = 0; i < _artifactInfoList.Count; ++i)
            {
                ArtifactSlotItemRenderer item = CreateItemRenderer(_artifactInfoList[i]);
                itemDict.Add(i, item);
            }
        }
        Reposition();
    }

    private void ShowArtifactMapContent()
    {
        if (_artifactInfoList == null || _artifactInfoList.Count <= 0)
            return;

        int ImageWidth = miniMapTexture.width;
        int ImageHeight = miniMapTexture.height;
        // The template's own position is the map origin; pins are offset from it, to the right for
        // x and downward for y.
        float localArtifactX = artifactPrefab.transform.localPosition.x;
        float localArtifactY = artifactPrefab.transform.localPosition.y;
        float ArtifactWidth = 0;
        float ArtifactHeight = 0;

        for (int i = 0; i < _artifactInfoList.Count; ++i)
        {
            // Unowned artifacts, and entries whose coordinates kept Decode's -1, get no pin.
            if (_artifactInfoList[i].ownerUid <= 0)
                continue;
            if (_artifactInfoList[i].mapX < 0 || _artifactInfoList[i].mapY < 0)
                continue;

            var ArtifactGo = Utils.DuplicateGOB(artifactPrefab.gameObject, artifactPrefab.transform.parent);
            if (ArtifactGo != null)
            {
                var ArtifactTexture = ArtifactGo.GetComponent<UITexture>();
                if (ArtifactTexture != null)
                {
                    BuilderFactory.Instance.HandyBuild(ArtifactTexture, _artifactInfoList[i].ArtifactImagePath, null, true, false, string.Empty);
                    // The pin's size, read after its texture is built, is used below to pull pins
                    // back from the map's far edges.
                    ArtifactWidth = ArtifactTexture.width;
                    ArtifactHeight = ArtifactTexture.height;
                }

                // Worked example: on a 256x512 mini map, mapX 640 and mapY 1280 both give
                // fractions of about 0.50, so the pin lands about 128 right of and 256 below the
                // template.
                float x = _artifactInfoList[i].mapX / MAP_COORDINATE_LENGTH_X;
                float y = _artifactInfoList[i].mapY / MAP_COORDINATE_LENGTH_Y;
                float artifactX = x * ImageWidth;
                float artifactY = y * ImageHeight;

                float finalArtifactX = localArtifactX + artifactX;
                float finalArtifactY = localArtifactY - artifactY;

                // A pin farther from the origin than its own size is pulled back by that size; a
                // 40-wide pin at artifactX 128 is drawn from 88, while a pin nearer the origin
                // than its size stays where it is.
                if (artifactX > ArtifactWidth)
                    finalArtifactX -= ArtifactWidth;
                if (artifactY > ArtifactHeight)
                    finalArtifactY += ArtifactHeight;

                ArtifactGo.transform.localPosition = new Vector3(finalArtifactX, finalArtifactY, 0);

                ArtifactGo.SetActive(true);
                _miniMapArtifacts.Add(ArtifactGo);
            }
        }
    }

    private void Decode(ArrayList data)
    {
        // Cleared first, so a null or empty payload leaves an empty list instead of stale entries.
        _artifactInfoList.Clear();
        if (data == null)
            return;
        for (int i = 0; i < data.Count; ++i)
        {
            // Entries that are not Hashtables are skipped.
            var ArtifactData = data[i] as Hashtable;
            if (ArtifactData != null)
            {
                // Start values are what an item keeps if UpdateData leaves the ref untouched; the
                // -1 coordinates and kingdom are the markers that the map and ArtifactItemInfo
                // test for.
                int artifactId = 0;
                long ownerUid = 0;
                string ownerName = string.Empty;
                int mapX = -1;
                int mapY = -1;
                int current_kingdom = -1;

                DatabaseTools.UpdateData(ArtifactData, "artifact_id", ref artifactId);
                DatabaseTools.UpdateData(ArtifactData, "owner_uid", ref ownerUid);
                DatabaseTools.UpdateData(ArtifactData, "username", ref ownerName);
                DatabaseTools.UpdateData(ArtifactData, "map_x", ref mapX);
                DatabaseTools.UpdateData(ArtifactData, "map_y", ref mapY);
                DatabaseTools.UpdateData(ArtifactData, "current_world_id", ref current_kingdom);

                _artifactInfoList.Add(new ArtifactItemInfo(artifactId, ownerUid, ownerName, mapX, mapY, current_kingdom));
            }
        }
    }

    private void ClearData()
    {
        // Each row is deactivated and handed back to the pool before the pool itself is cleared.
        foreach (var _item in itemDict)
        {
            GameObject go = _item.Value.gameObject;
            go.SetActive(false);
            itemPool.Release(go);
        }
        itemDict.Clear();
        itemPool.Clear();

        _miniMapArtifacts.ForEach(x => UnityEngine.Object.Destroy(x));
        _miniMapArtifacts.Clear();
    }

    private void Reposition()
    {
        // Lays the grid out at once, then resets the scroll position; turning the scroll view's
        // GameObject off and on makes Unity run its disable and enable handling again.
        grid.repositionNow = true;
        grid.Reposition();

        scrollView.ResetPosition();
        scrollView.gameObject.SetActive(false);
        scrollView.gameObject.SetActive(true);
    }

    private ArtifactSlotItemRenderer CreateItemRenderer(ArtifactItemInfo artifactItemInfo)
    {
        // Takes a pooled row parented under the grid; the prefab must carry an
        // ArtifactSlotItemRenderer, because SetData is called on the component without a null
        // check.
        GameObject go = itemPool.AddChild(grid.gameObject);
        go.SetActive(true);
        ArtifactSlotItemRenderer itemRenderer = go.GetComponent<ArtifactSlotItemRenderer>();
        itemRenderer.SetData(artifactItemInfo);
        return itemRenderer;
    }
}

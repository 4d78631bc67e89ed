/*
 * Extends the NGUI drag-and-drop item so a dragged icon sits above other UI and stays inside a
 * rectangle. When it is dropped on a target tagged for drops, it copies its texture onto that
 * target. Drag start records the parent and local position and reparents the item to topViewNode.
 * On a miss, release puts the item back. With GenerateNewSurface on, a target that has no texture
 * gets a clone of this item, and the target texture is built from DragImagePath plus the source
 * texture's name. Subclasses override these two properties.
 */
using System;
using UnityEngine;

public class UIDragDropItemEx : UIDragDropItem {
    /// <summary>
    /// Drop targets are found by a tag containing this text, and generated clones get it as both
    /// their tag and name.
    /// </summary>
    protected const string DROP_OBJ_TAG = "DragDropTarget";

    public GameObject topViewNode;  //to force the dragging object to show at the front of all UIWidgets or NGUI panels;
    public Transform leftTopTransform;
    public Transform rightBottomTransform;

    protected virtual string DragImagePath
    {
        get { return string.Empty; }
    }

    protected virtual bool GenerateNewSurface
    {
        get { return true;}
    }

    //cache
    private bool _isDestroyed;
    private Transform _dropItemParent;
    private Vector3 _dropItemOriginPosition;

    private void OnDestroy()
    {
        _isDestroyed = true;
    }

    protected override void OnDragDropStart()
    {
        base.OnDragDropStart();
        // Recorded before reparenting so ResetDropItem can put the item back.
        _dropItemParent = transform.parent;
        _dropItemOriginPosition = transform.localPosition;

        //parent
        if (topViewNode != null)
        {
            transform.parent = topViewNode.transform;
        }

        BringForward();
    }

    protected override void OnDragDropMove(Vector2 delta)
    {
        base.OnDragDropMove(delta);
        if (leftTopTransform == null || rightBottomTransform == null)
        {
            return;
        }
        float clapX = 0f;
        float clapY = 0f;

        // Example: markers at (-100, 50) and (100, -50) move a point at (150, 80) to (100, 50),
        // with z forced to 0. Marker local positions are compared with the item's own local
        // position.
        clapX = Mathf.Clamp(mTrans.localPosition.x, leftTopTransform.localPosition.x, rightBottomTransform.localPosition.x);
        clapY = Mathf.Clamp(mTrans.localPosition.y, rightBottomTransform.localPosition.y, leftTopTransform.localPosition.y);
        mTrans.localPosition = new Vector3(clapX, clapY , 0);

    }

    protected override void OnDragDropRelease(GameObject surface)
    {
        base.OnDragDropRelease(surface);

        BringBackward();

        // Contains means any tag that includes DROP_OBJ_TAG as a substring counts as a target.
        if (surface != null && surface.tag.Contains(DROP_OBJ_TAG))
        {
            transform.parent = surface.transform.parent;
            transform.localPosition = Vector3.zero;

            if (GenerateNewSurface)
            {
                //new surface
                var srcResTexture = gameObject.GetComponentInChildren<UITexture>();
                var dstResTexture = surface.gameObject.GetComponentInChildren<UITexture>();
                // A target with no texture of its own gets a clone of this item under the target's
                // parent, and the clone's texture becomes the one that receives the image.
                if (dstResTexture == null)
                {
                    // to add one clone
                    var cloneObject = NGUITools.AddChild(surface.transform.parent.gameObject, gameObject);
                    if (cloneObject != null)
                    {
                        EnableGeneratedObject(cloneObject);
                        cloneObject.tag = cloneObject.name = DROP_OBJ_TAG;

                        dstResTexture = cloneObject.GetComponentInChildren<UITexture>();
                    }
                }
                //set the dest texture
                if (dstResTexture != null && srcResTexture != null && srcResTexture.mainTexture != null && srcResTexture.mainTexture.name != "icon_missing")
                {
                    BuilderFactory.Instance.HandyBuild(dstResTexture, DragImagePath + srcResTexture.mainTexture.name);
                }
            }

            // Without cloneOnDrag, this item goes back to where the drag began and its texture is
            // cleared, so the image is left only on the target.
            if (!cloneOnDrag)
            {
                ResetDropItem();
                ClearCurrentTexture();
            }
        }
        else
        {
            ResetDropItem();
        }
    }

    protected void EnableGeneratedObject(GameObject obj)
    {
        if (obj == null)
        {
            return;
        }
        var texture = obj.GetComponentInChildren<UITexture>();
        if (texture != null)
        {
            texture.enabled = true;
        }

        var collider = obj.GetComponentInChildren<BoxCollider>();
        if (collider != null)
            collider.enabled = true;

        var panel = obj.GetComponentInChildren<UIPanel>();
        if (panel != null)
            panel.enabled = true;

        // GetComponentInParent also checks the object itself, so it finds the clone's own copy of
        // this component. The clone then stops cloning on drag and keeps the same bounds.
        var itemComponent = obj.GetComponentInParent<UIDragDropItemEx>();
        if (itemComponent != null)
        {
            itemComponent.enabled = true;
            itemComponent.cloneOnDrag = false;
            itemComponent.leftTopTransform = leftTopTransform;
            itemComponent.rightBottomTransform = rightBottomTransform;
        }
    }
    protected void BringForward()
    {
        if (_isDestroyed)
        {
            return;
        }
        NGUITools.BringForward(gameObject);
        var panel = gameObject.GetComponent<UIPanel>();
        if (panel != null)
        {
            // Sorting order 2 applies while dragging, and BringBackward resets it to 0 on release.
            panel.sortingOrder = 2;
        }
    }

    protected void BringBackward()
    {
        if (_isDestroyed)
        {
            return;
        }
        var panel = gameObject.GetComponent<UIPanel>();
        if (panel != null)
        {
            panel.sortingOrder = 0;
        }
    }

    protected void ResetDropItem()
    {
        if (_isDestroyed)
        {
            return;
        }
        transform.parent = _dropItemParent;
        transform.localPosition = _dropItemOriginPosition;
    }

    protected void ClearCurrentTexture(bool destroyObject = false)
    {
        if (_isDestroyed)
        {
            return;
        }
        if (destroyObject)
        {
            GameObject.Destroy(gameObject);
        }
        else
        {
            var texture = gameObject.GetComponentInChildren<UITexture>();
            if (texture != null)
            {
                texture.mainTexture = null;
            }
        }
    }
}

/*
 * Places a hint marker under its parent and picks its front or back animation. Init copies the
 * parent's layer. On the tile layer it moves the city camera to the parent; on the UI layer it
 * applies wScale. The mode then chooses an offset and an animation, and Dispose only hides the
 * object.
 */
using UnityEngine;

public class HintPrefab : MonoBehaviour {
    private enum AnimMode{
        front, back,
    }

    /// <summary>
    /// Offsets per mode, multiplied by the current local scale in Init.
    /// </summary>
    public Vector2 frontPos;
    public Vector2 backPos;
    public Vector2 strongholdPos;
    public Vector3 wScale;
    public float focusTime;
    public GameObject front;
    public GameObject back;

    /// <summary>
    /// Caller-held payload that this class never reads.
    /// </summary>
    private object para;
    [HideInInspector]
    public object Para{
        get {return para;}
        set {para = value;}
	}

    internal void Init(int mode){

        NGUITools.SetLayer(gameObject, transform.parent.gameObject.layer);

        // The layer is copied first so these checks see the parent's layer.
        if(GameEngine.Instance.TileLayer == gameObject.layer){
            UI.UIManager.inst.cityCamera.SetTargetPosition(transform.parent.position, true, false);
        }else if(GameEngine.Instance.UILayer == gameObject.layer){
            transform.localScale = wScale;
		}

        // Mode 1 uses strongholdPos with front, 2 uses backPos with back, and any other value uses
        // frontPos with front. The Vector2 cast gives z 0, so on the UI layer frontPos (10,20)
        // with wScale (2,2,1) puts the hint at (20,40,0).
        switch(mode){
            case 1:
                transform.localPosition = Vector3.Scale((Vector3)strongholdPos, transform.localScale);
                ShiftAnim(HintPrefab.AnimMode.front);
                break;
            case 2:
                transform.localPosition = Vector3.Scale((Vector3)backPos, transform.localScale);
                ShiftAnim(HintPrefab.AnimMode.back);
                break;
            default:
                transform.localPosition = Vector3.Scale((Vector3)frontPos, transform.localScale);
                ShiftAnim(HintPrefab.AnimMode.front);
                break;
		}
    }

    internal void Dispose(){
        gameObject.SetActive(false);
    }

    void ShiftAnim(HintPrefab.AnimMode m){
        if(m == HintPrefab.AnimMode.front){
            front.SetActive(true);
            back.SetActive(false);
        }else if(m == HintPrefab.AnimMode.back){
            front.SetActive(false);
            back.SetActive(true);
		}
	}
}

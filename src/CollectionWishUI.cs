/*
 * Click handler: opens the wish-well popup, then closes the city touch circle.
 */
using UnityEngine;
using UI;


    public class CollectionWishUI : MonoBehaviour
    {
        public void OnClick()
        {
            UIManager.inst.OpenPopup("WishWell/WishWellPopup", null);

            UIManager.inst.CloseCityTouchCircle();
        }
    }

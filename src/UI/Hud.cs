/*
 * Abstract HUD base that adds only its own UIParameter subtype.
 */
using UnityEngine;

namespace UI{
    public abstract class Hud : UIControler {
        
        public class HUDPrarameter : UIControler.UIParameter {}
    }
}

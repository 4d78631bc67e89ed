/*
 * Base class for popups. It registers its popupType with BuilderFactory on open and unregisters it
 * on close. It also shifts its UIPanel depths above a base value and calls onPriorityClose once
 * finalized.
 */
using System;
using UnityEngine;

namespace UI{
    public class Popup : UIControler {

        [HideInInspector]
        public string popupType;
        [HideInInspector]
        public int ID;

        public Action<Popup> onPriorityClose;

        public class PopupParameter : UIControler.UIParameter {}

        public int basePanelDepth {
            get; private set;
        }

        public int maxPanelDepth {
            get; private set;
        }

        /// <summary>
        /// Resets the panel depth before open popup
        /// </summary>
        public void ResetPanelDepth(int basePanelDepth)
        {
            // Adds basePanelDepth to every child UIPanel, inactive ones included, and records the
            // highest result. For example, depths 0 and 2 with base 100 become 100 and 102, with
            // max 102. With no panels the max stays Int32.MinValue, and a second call adds the
            // base again.
            this.basePanelDepth = basePanelDepth;
            maxPanelDepth = Int32.MinValue;

            UIPanel[] uiPanels = gameObject.GetComponentsInChildren<UIPanel>(true);
            for (int i = 0; i < uiPanels.Length; i++)
            {
                uiPanels[i].depth += basePanelDepth;
                maxPanelDepth = Math.Max(maxPanelDepth, uiPanels[i].depth);
            }
        }

        protected override void _Open(UIControler.UIParameter orgParam) {
            BuilderFactory.Instance.Register(popupType, BuilderFactory.UIType.popup);
            base._Open(orgParam);
        }

        protected override void _Close(UIControler.UIParameter orgParam) {
            BuilderFactory.Instance.Unregister(popupType, BuilderFactory.UIType.popup);
            base._Close(orgParam);
        }
        public override void OnClose(UIControler.UIParameter orgParam) {
            base.OnClose(orgParam);
        }

        /// <summary>
        /// Notifies the onPriorityClose listener once the popup is finalized
        /// </summary>
        public override void OnFinalize(UIControler.UIParameter orgParam = null) {
            base.OnFinalize(orgParam);
            if (onPriorityClose != null) {
                onPriorityClose(this);
            }
        }

        public virtual string Type {
            get {
                return "Popup";
            }
        }
    }
}

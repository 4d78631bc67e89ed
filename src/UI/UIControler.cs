/*
 * Drives a UI window through a five-level lifecycle, from INVALID (0) up to FOCUSED (4). The
 * public Create, Open, Show, Focus, LoseFocus, Hide, Close and Destroy methods all go through
 * ChangeState. ChangeState steps one level at a time and runs the hook for each step, so a jump
 * from INVALID to DISPALYED runs create, open and show in that order. Subclasses react by
 * overriding the On* hooks. The protected step methods also toggle the GameObject's active state
 * and, for occlusive windows, UIManager occlusion.
 */
using UnityEngine;
using System;

namespace UI
{
    /// <summary>
    /// 舞台类,一个stage管理一个UI窗口.可以在UI构造的时候添加任何东西.比如添加弹出效果的组件， tips组件等等.
    /// </summary>
    public class UIControler : MonoBehaviour
    {
        #region states def
        /// <summary>
        /// Plain holder for the current level. SetState writes any int unchecked, but ChangeState
        /// only stores levels 0..4, because stepping beyond them throws first.
        /// </summary>
        public class States
        {
            // 除了设为FOCUS，其他的都只描述UI的纯显示层次
            public const int STATES_INVALID = 0;         // 无效，不可用
            public const int STATES_UNSETUPED = 1;       // 只创建了对象，未初始化    ：unactive，false
            public const int STATES_SETUPED = 2;         // 已经初始化               : unactive，false
            public const int STATES_DISPALYED = 3;       // 显示在显示列表中，可能会被遮挡 ：active，true
            public const int STATES_FOCUSED = 4;         // 显示在显示列表中，可能会被遮挡 ：active，true

            private int _state;      // 舞台类的状态 

            public States()
            {
                _state = STATES_INVALID;
            }

            public int currentState
            {
                get { return _state; }
            }
            public bool isStatesInvalid
            {
                get { return (_state == STATES_INVALID); }
            }
            public bool isStatesUnsetuped
            {
                get { return (_state == STATES_UNSETUPED); }
            }
            public bool isStatesSetuped
            {
                get { return (_state == STATES_SETUPED); }
            }
            public bool isStatesDisplayed
            {
                get { return (_state == STATES_DISPALYED); }
            }
            public bool isStatesFocused
            {
                get { return (_state == STATES_FOCUSED); }
            }

            public void SetState(int state)
            {
                _state = state;
            }
        }

        #endregion

        public class UIParameter
        {
        }

        #region fileds

        public States _state = new States();

        /// <summary>
        /// When true, showing this window turns UIManager occlusion on and hiding it turns
        /// occlusion off.
        /// </summary>
        public bool isOcclusive = false;
        #endregion

        #region member functions
        public void Create(UIParameter orgParam = null)
        {
            ChangeState(States.STATES_UNSETUPED, orgParam);
        }

        public void Open(UIParameter orgParam = null)
        {
            ChangeState(States.STATES_SETUPED, orgParam);
        }

        public void Show(UIParameter orgParam = null)
        {
            ChangeState(States.STATES_DISPALYED, orgParam);
        }

        public void Focus(UIParameter orgParam = null)
        {
            ChangeState(States.STATES_FOCUSED, orgParam);
        }

        public void LoseFocus(UIParameter orgParam = null)
        {
            ChangeState(States.STATES_DISPALYED, orgParam);
        }

        public void Hide(UIParameter orgParam = null)
        {
            ChangeState(States.STATES_SETUPED, orgParam);
        }

        public void Close(UIParameter orgParam = null)
        {
            ChangeState(States.STATES_UNSETUPED, orgParam);
        }

        public void Destroy(UIParameter orgParam = null)
        {
            ChangeState(States.STATES_INVALID, orgParam);
        }
        /// <summary>
        /// Levels are compared as ints, so the constants' numeric order is the lifecycle order. The
        /// same orgParam is passed to every step of a multi-level move. The new state is recorded
        /// only after all steps finish, so a throwing hook leaves the old state in place.
        /// </summary>
        public void ChangeState(int newState, UIParameter orgParam = null)
        {
            if (newState == _state.currentState)
            {
                return;
            }

            if (newState > _state.currentState)
            {
                // Going up, each level i runs the step that leaves i upward. For example, SETUPED
                // (2) to FOCUSED (4) runs _Show, then _Focus.
                for (int i = _state.currentState; i < newState; ++i)
                {
                    _GetOutStateFunction_2Invalid(i)(orgParam);
                }
            }
            else//_state.currentState > newState
            {
                // Going down, each level i runs the step that leaves i downward. For example,
                // DISPALYED (3) to INVALID (0) runs _Hide, _Close, then _Destory.
                for (int i = _state.currentState; i > newState; --i)
                {
                    _GetOutStateFunction_2Focus(i)(orgParam);
                }
            }

            _state.SetState(newState);
        }

        /// <summary>
        /// Maps a level to the step that raises it by one. Any level outside 0..3 returns null, and
        /// invoking that throws, so a target above FOCUSED fails.
        /// </summary>
        protected Action<UIParameter> _GetOutStateFunction_2Invalid(int fromState)
        {
            switch (fromState)
            {
                case 0:
                    return _Create;
                case 1:
                    return _Open;
                case 2:
                    return _Show;
                case 3:
                    return _Focus;

                default:
                    return null;
            }
        }
        /// <summary>
        /// Maps a level to the step that lowers it by one. Levels outside 1..4 return null, so a
        /// target below INVALID fails the same way.
        /// </summary>
        protected Action<UIParameter> _GetOutStateFunction_2Focus(int fromState)
        {
            switch (fromState)
            {
                case 1:
                    return _Destory;
                case 2:
                    return _Close;
                case 3:
                    return _Hide;
                case 4:
                    return _LoseFocus;
                default:
                    return null;
            }
        }


        protected void _Create(UIParameter orgParam)
        {
            OnCreate(orgParam);
            OnInit();
        }

        protected virtual void _Open(UIParameter orgParam)
        {
            OnOpen(orgParam);
        }

        protected virtual void _Show(UIParameter orgParam)
        {
            // Occlusion is switched on before activation, mirroring _Hide, which switches it off
            // before deactivating.
            if (isOcclusive)
            {
                UIManager.inst.SetOcclusion(true);
            }
            gameObject.SetActive(true);
            OnShow(orgParam);
        }

        protected void _Focus(UIParameter orgParam)
        {
            OnFocus(orgParam);
        }

        protected void _LoseFocus(UIParameter orgParam)
        {
            OnLoseFocus(orgParam);
        }

        protected virtual void _Hide(UIParameter orgParam)
        {
            if (isOcclusive)
            {
                UIManager.inst.SetOcclusion(false);
            }
            // OnHide runs while the object is still active; it is deactivated only afterwards.
            OnHide(orgParam);
            gameObject.SetActive(false);
        }

        protected virtual void _Close(UIParameter orgParam)
        {
            OnClose(orgParam);
        }

        protected void _Destory(UIParameter orgParam)
        {
            // OnFinalize runs before the GameObject is destroyed, so the hook can still reach its
            // components.
            OnFinalize(orgParam);
            DestroyObject(gameObject);
        }

        public virtual void OnInit(UIParameter orgParam = null) { }

        public virtual void OnCreate(UIParameter orgParam = null) { }

        public virtual void OnOpen(UIParameter orgParam = null) { }

        public virtual void OnShow(UIParameter orgParam = null) { }

        public virtual void OnFocus(UIParameter orgParam = null) { }

        public virtual void OnLoseFocus(UIParameter orgParam = null) { }

        public virtual void OnHide(UIParameter orgParam = null) { }

        public virtual void OnClose(UIParameter orgParam = null) { }

        public virtual void OnFinalize(UIParameter orgParam = null) { }
        #endregion
    }
}

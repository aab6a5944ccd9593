/*
 * A world-anchored marker over a map object that shows an icon for the object's ShieldState and
 * raises OnClick when tapped. Setting State runs UpdateState only on a real change; UpdateState
 * picks the texture, toggles the idle, cross-line, block and admin overlays, and calls Show or
 * Hide. Show and Hide share one DOTween tweener that scales between 0.1 and 1 over 0.3 s after a
 * random delay of up to 0.2 s. Hide deactivates the object at the end of its tween. Update also
 * deactivates the object once real time since start-up reaches DeactivationTimestamp.
 */
using System;
using LorvoRiaUtils.Enumerations;
using DG.Tweening;
using UnityEngine;

public class UIMapObjectShield : UIWorldAnchor
    {
        #region Fields

        [SerializeField] private UIBaseButton m_button;
        [SerializeField] private UITexture m_shieldSprite;
        [SerializeField] private GameObject m_crossLine;
        [SerializeField] private GameObject m_idleIcon;
        [SerializeField] private GameObject m_adminIcon;
        [SerializeField] private UIBaseImage m_mainIcon;
        [SerializeField] private UISprite m_blokShield;
        
        /// <summary>
        /// float.MaxValue means no deadline. Update compares this value with
        /// Time.realtimeSinceStartup, so it must be given on that clock.
        /// </summary>
        private float m_DeactivationTimestamp = float.MaxValue;
        /// <summary>
        /// Awake sets this to Hiden without running UpdateState, so a first assignment of Hiden
        /// changes nothing.
        /// </summary>
        private ShieldState m_state;
        /// <summary>
        /// Holds the running scale tween so that a later Show or Hide can kill it and OnDestroy can
        /// stop it.
        /// </summary>
        private Tweener m_tweener;

        #endregion

        #region Events

        public event Action<UIMapObjectShield> OnClick;
        
        #endregion
        
        public float DeactivationTimestamp
        {
            get { return m_DeactivationTimestamp;}
            set { m_DeactivationTimestamp = value;}
        }
        public ShieldState State
        {
            get { return m_state; }
            set
            {
                // Assigning the current state again is ignored, so the show animation does not
                // restart and the texture is not reloaded.
                if (m_state != value)
                {
                    m_state = value;
                    UpdateState();
                }
            }
        }

        /// <summary>
        /// Texture id for the states that show the object's own resource icon. It is read inside
        /// UpdateState, so it must be set before State changes.
        /// </summary>
        public int ResourceTextureId { get; set; }

        #region Unity Methods

        /// <summary>
        /// Hooks the button, turns the cross line off, resets the texture id and state, and leaves
        /// the shield inactive.
        /// </summary>
        private void Awake()
        {
            if (m_button != null)
            {
                m_button.OnButtonClick += OnButtonClick;
            }
            SetVisibleCrossLine(false);
            ResourceTextureId = 0;
            m_state = ShieldState.Hiden;
            // The object stays inactive until something enables it. Start runs on first activation
            // and plays the Show animation.
            gameObject.SetActive(false);
        }

        protected override void Start()
        {
            base.Start();
            Show();
        }

        private void OnDestroy()
        {
            if (m_tweener != null)
            {
                m_tweener.Kill();
            }
        }

        #endregion

        #region Public Methods

        public void Hide()
        {
            // If a tween is running in either direction, Hide finishes at once: it kills the
            // tween, snaps the scale to 0.1 and deactivates without animating.
            if (m_tweener != null && m_tweener.IsPlaying())
            {
                m_tweener.Kill();
                transform.localScale = new Vector3(0.1f, 0.1f, 0.1f);
                Disable();
            }
            else
            {
                // Otherwise Hide starts from full size, shrinks to 0.1 after a random 0–0.2 s
                // delay, and deactivates on completion.
                transform.localScale = Vector3.one;
                m_tweener = this.SavedDOScale(new Vector3(0.1f, 0.1f, 0.1f), 0.3f).SetDelay(UnityEngine.Random.Range(0f, 0.2f)).OnComplete(Disable);
            }
        }

        public void Show()
        {
            if (m_tweener != null && m_tweener.IsPlaying())
            {
                m_tweener.Kill();
            }

            // Show reactivates the object and restarts from 0.1, so it always grows to 1 whatever
            // scale an earlier tween left.
            gameObject.SetActive(true);
            transform.localScale = new Vector3(0.1f, 0.1f, 0.1f);
            m_tweener = this.SavedDOScale(Vector3.one, 0.3f).SetDelay(UnityEngine.Random.Range(0f, 0.2f));
        }

        private void Disable()
        {
            gameObject.SetActive(false);
        }

        public void SetIconTexture(int textureId)
        {
            if (m_shieldSprite != null)
            {
                m_shieldSprite.gameObject.SetActive(true);
                // The texture comes from ImageManager at size _64. Activating the sprite object
                // here undoes the hiding done in the Administrator state.
                m_shieldSprite.mainTexture = ImageManager.Instance.GetTexture(textureId, TextureType._64);
            }
        }

        public void SetVisibleCrossLine(bool visible)
        {

            if (m_crossLine != null){
                m_crossLine.SetActive(visible);
               }
        }

        public void SetVisibleBlockShield(bool visible)
        {

            if (m_blokShield != null){
                m_blokShield.gameObject.SetActive(visible);
            }
        }

        public void SetVisibleIdleIcon(bool visible)
        {
            if (m_idleIcon != null){
                m_idleIcon.SetActive(visible);
            }
        }

        private void SetVisibleAdminIcon(bool visible)
        {
            if (m_adminIcon != null){
                m_adminIcon.SetActive(visible);
            }
        }

        public void SetSprite(string name)
        {
            if (m_shieldSprite != null && !string.IsNullOrEmpty(name))
            {
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Forwards the button click as OnClick with this shield as the argument. Nothing happens
        /// when no handler is attached.
        /// </summary>
        private void OnButtonClick(UIBaseControl obj)
        {
            if (OnClick != null)
            {
                OnClick(this);
            }
        }

        #endregion

        private void Update()
        {
            // Only deactivates; State and the timestamp stay as they are. A later Show is
            // therefore undone on the next frame unless the timestamp is moved forward first.
            if (Time.realtimeSinceStartup >= m_DeactivationTimestamp)
            {
                this.gameObject.SetActive(false);
            }
        }

        #region State manage

        private void UpdateState()
        {
            // Every non-hidden state calls Show or Hide and sets each overlay, so no flag carries
            // over from the previous state. States using ResourceTextureId show the object's own
            // icon; the others use fixed texture ids.
            switch (m_state)
            {
                case ShieldState.Building:
                    Show();
                    SetIconTexture(900007);
                    SetVisibleIdleIcon(false);
                    SetVisibleCrossLine(false);
                    SetVisibleBlockShield(false);
                    SetVisibleAdminIcon(false);
                    break;
                case ShieldState.BuildingZone:
                    Show();
                    SetIconTexture(900013);
                    SetVisibleIdleIcon(false);
                    SetVisibleCrossLine(false);
                    SetVisibleBlockShield(false);
                    SetVisibleAdminIcon(false);
                    break;
                case ShieldState.UnbuildedMine:
                    Show();
                    SetIconTexture(900011);
                    SetVisibleIdleIcon(false);
                    SetVisibleCrossLine(false);
                    SetVisibleBlockShield(false);
                    SetVisibleAdminIcon(false);
                    break;
                case ShieldState.UnbuildedMapObject:
                    Show();
                    SetIconTexture(ResourceTextureId);
                    SetVisibleIdleIcon(false);
                    SetVisibleCrossLine(false);
                    SetVisibleBlockShield(false);
                    SetVisibleAdminIcon(false);
                    break;
                case ShieldState.Working:
                    // Working hides the shield but still clears all overlays, so they are off if
                    // the shield is shown again.
                    Hide();
                    SetVisibleIdleIcon(false);
                    SetVisibleCrossLine(false);
                    SetVisibleBlockShield(false);
                    SetVisibleAdminIcon(false);
                    break;
                case ShieldState.Idle:
                    Show();
                    SetIconTexture(ResourceTextureId);
                    SetVisibleIdleIcon(true);
                    SetVisibleCrossLine(false);
                    SetVisibleBlockShield(false);
                    SetVisibleAdminIcon(false);
                    break;
                case ShieldState.NeedRoad:
                    Show();
                    SetIconTexture(900008);
                    SetVisibleIdleIcon(false);
                    SetVisibleCrossLine(false);
                    SetVisibleBlockShield(false);
                    SetVisibleAdminIcon(false);
                    break;
                case ShieldState.Blocked:
                    Show();
                    SetIconTexture(ResourceTextureId);
                    SetVisibleIdleIcon(false);
                    SetVisibleCrossLine(true);
                    SetVisibleBlockShield(false);
                    SetVisibleAdminIcon(false);
                    break;
                case ShieldState.Full:
                    Show();
                    SetIconTexture(ResourceTextureId);
                    SetVisibleIdleIcon(false);
                    SetVisibleCrossLine(false);
                    SetVisibleBlockShield(true);
                    SetVisibleAdminIcon(false);
                    break;
                case ShieldState.Administrator:
                    Show();
                    // Administrator hides the shield texture and shows the admin icon instead. The
                    // next state that calls SetIconTexture makes the texture visible again.
                    m_shieldSprite.gameObject.SetActive(false);
                    SetVisibleAdminIcon(true);
                    SetVisibleIdleIcon(false);
                    SetVisibleCrossLine(false);
                    SetVisibleBlockShield(false);
                    break;
                case ShieldState.Hiden:
                    // Hiden only plays Hide and leaves the overlays as they were.
                    Hide();
                    break;
                case ShieldState.NeedClick:
                    Show();
                    SetIconTexture(ResourceTextureId);
                    SetVisibleIdleIcon(false);
                    SetVisibleCrossLine(false);
                    SetVisibleBlockShield(false);
                    SetVisibleAdminIcon(false);
                    break;
                default:
                    // A state not listed above turns on the block, cross-line and idle overlays
                    // all at once.
                    Show();
                    SetIconTexture(900011);
                    SetVisibleBlockShield(true);
                    SetVisibleCrossLine(true);
                    SetVisibleIdleIcon(true);
                    SetVisibleAdminIcon(false);
                    break;
            }
        }

        #endregion
    }

// Stand-in for Unity's UnityEngine.UI Selectable, SpriteState, ColorBlock, Navigation: interactable state and selection, no transitions drawn.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public struct SpriteState
    {
        public Sprite highlightedSprite { get; set; }
        public Sprite pressedSprite { get; set; }
        public Sprite selectedSprite { get; set; }
        public Sprite disabledSprite { get; set; }
    }

    public struct ColorBlock
    {
        public Color normalColor { get; set; }
        public Color highlightedColor { get; set; }
        public Color pressedColor { get; set; }
        public Color selectedColor { get; set; }
        public Color disabledColor { get; set; }
        public float colorMultiplier { get; set; }
        public float fadeDuration { get; set; }

        public static ColorBlock defaultColorBlock
        {
            get
            {
                ColorBlock block = new ColorBlock();
                block.normalColor = new Color(1f, 1f, 1f, 1f);
                block.highlightedColor = new Color(0.96f, 0.96f, 0.96f, 1f);
                block.pressedColor = new Color(0.78f, 0.78f, 0.78f, 1f);
                block.selectedColor = new Color(0.96f, 0.96f, 0.96f, 1f);
                block.disabledColor = new Color(0.78f, 0.78f, 0.78f, 0.5f);
                block.colorMultiplier = 1f;
                block.fadeDuration = 0.1f;
                return block;
            }
        }
    }

    public struct Navigation
    {
        public enum Mode
        {
            None = 0,
            Horizontal = 1,
            Vertical = 2,
            Automatic = 3,
            Explicit = 4
        }

        public Mode mode { get; set; }
        public Selectable selectOnUp { get; set; }
        public Selectable selectOnDown { get; set; }
        public Selectable selectOnLeft { get; set; }
        public Selectable selectOnRight { get; set; }

        public static Navigation defaultNavigation
        {
            get
            {
                Navigation nav = new Navigation();
                nav.mode = Mode.Automatic;
                return nav;
            }
        }
    }

    public class Selectable : UIBehaviour,
        IMoveHandler, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler,
        ISelectHandler, IDeselectHandler
    {
        public enum Transition
        {
            None = 0,
            ColorTint = 1,
            SpriteSwap = 2,
            Animation = 3
        }

        private bool m_Interactable = true;

        public Navigation navigation { get; set; } = Navigation.defaultNavigation;
        public Transition transition { get; set; } = Transition.ColorTint;
        public ColorBlock colors { get; set; } = ColorBlock.defaultColorBlock;
        public SpriteState spriteState { get; set; }
        public Graphic targetGraphic { get; set; }

        public bool interactable
        {
            get { return m_Interactable; }
            // Unity's setter also clears the selection when a selected element becomes
            // non-interactable; this stub only stores the flag.
            set { m_Interactable = value; }
        }

        public Image image
        {
            get { return targetGraphic as Image; }
            set { targetGraphic = value; }
        }

        // False also when an enabled CanvasGroup above (up to one ignoring its parents) blocks interaction.
        public virtual bool IsInteractable()
        {
            if (!m_Interactable)
            {
                return false;
            }
            for (Transform t = transform; t != null; t = t.parent)
            {
                bool stop = false;
                foreach (CanvasGroup group in t.GetComponents<CanvasGroup>())
                {
                    if (!group.enabled)
                    {
                        continue;
                    }
                    if (!group.interactable)
                    {
                        return false;
                    }
                    if (group.ignoreParentGroups)
                    {
                        stop = true;
                    }
                }
                if (stop)
                {
                    break;
                }
            }
            return true;
        }

        public virtual void Select()
        {
            EventSystem system = EventSystem.current;
            // With no current EventSystem this throws here, unlike Unity, which returns when
            // EventSystem.current is null.
            if (system.alreadySelecting)
            {
                return;
            }
            system.SetSelectedGameObject(gameObject);
        }

        // A left press on an interactable, navigable element selects it.
        public virtual void OnPointerDown(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left)
            {
                return;
            }
            if (IsInteractable() && navigation.mode != Navigation.Mode.None)
            {
                EventSystem.current.SetSelectedGameObject(gameObject, eventData);
            }
        }

        public virtual void OnPointerUp(PointerEventData eventData)
        {
        }

        public virtual void OnPointerEnter(PointerEventData eventData)
        {
        }

        public virtual void OnPointerExit(PointerEventData eventData)
        {
        }

        public virtual void OnSelect(BaseEventData eventData)
        {
        }

        public virtual void OnDeselect(BaseEventData eventData)
        {
        }

        /// <summary>
        /// Empty here, unlike Unity, where a move event navigates to the neighbouring selectable;
        /// the pointer and select handlers above likewise change no visual state.
        /// </summary>
        public virtual void OnMove(AxisEventData eventData)
        {
        }
    }
}

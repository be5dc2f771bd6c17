// Stand-in for Unity's UI module (RectTransform, Canvas, CanvasGroup, UnityEngine.UI): nothing is drawn;
// the components keep what the game sets, and a Button clicked by StandIn.Pointer runs onClick.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public class RectTransform : Transform
    {
        public Vector2 sizeDelta { get; set; } = new Vector2(100, 100);

        /// <summary>The corners of the rectangle around the pivot (its centre): bottom-left, top-left, top-right, bottom-right.</summary>
        public void GetLocalCorners(Vector3[] fourCornersArray)
        {
            float x = sizeDelta.x / 2, y = sizeDelta.y / 2;
            fourCornersArray[0] = new Vector3(-x, -y, 0);
            fourCornersArray[1] = new Vector3(-x, y, 0);
            fourCornersArray[2] = new Vector3(x, y, 0);
            fourCornersArray[3] = new Vector3(x, -y, 0);
        }
    }

    public sealed class Canvas : Behaviour { }

    public sealed class CanvasGroup : Behaviour
    {
        [SerializeField] float m_Alpha = 1f;

        public float alpha { get => m_Alpha; set => m_Alpha = Mathf.Clamp(value, 0f, 1f); }
    }
}

namespace UnityEngine.UI
{
    public abstract class Graphic : MonoBehaviour
    {
        [SerializeField] Color m_Color = Color.white;
        [SerializeField] Material m_Material;

        public Color color { get => m_Color; set => m_Color = value; }

        public Material material { get => m_Material; set => m_Material = value; }
    }

    public abstract class MaskableGraphic : Graphic { }

    public class Image : MaskableGraphic
    {
        [SerializeField] Sprite m_Sprite;
        [SerializeField] float m_FillAmount = 1f;

        public Sprite sprite { get => m_Sprite; set => m_Sprite = value; }

        public float fillAmount { get => m_FillAmount; set => m_FillAmount = Mathf.Clamp(value, 0f, 1f); }

        /// <summary>Sprites have no pixel size in the stand-in (the art is missing), so the size stays.</summary>
        public void SetNativeSize() { }
    }

    /// <summary>Takes the presses on its object, as Unity's does for its colour states (which draw nothing here).</summary>
    public class Selectable : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
    {
        [SerializeField] bool m_Interactable = true;

        internal bool Interactable => m_Interactable;

        public virtual void OnPointerDown(PointerEventData eventData) { }

        public virtual void OnPointerUp(PointerEventData eventData) { }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent { }

        [SerializeField] ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick => m_OnClick ?? (m_OnClick = new ButtonClickedEvent());

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (isActiveAndEnabled && Interactable) onClick.Invoke();
        }
    }

    public class Slider : Selectable
    {
        [SerializeField] float m_MaxValue = 1f;
        [SerializeField] float m_Value;

        public float maxValue
        {
            get => m_MaxValue;
            set
            {
                m_MaxValue = value;
                m_Value = Mathf.Clamp(m_Value, 0f, m_MaxValue);
            }
        }

        /// <summary>Kept between 0 (the minimum the game leaves as it is) and maxValue.</summary>
        public float value { get => m_Value; set => m_Value = Mathf.Clamp(value, 0f, m_MaxValue); }
    }

    public class CanvasScaler : MonoBehaviour
    {
        [SerializeField] float m_MatchWidthOrHeight;

        public float matchWidthOrHeight { get => m_MatchWidthOrHeight; set => m_MatchWidthOrHeight = value; }
    }

    public abstract class LayoutGroup : MonoBehaviour { }

    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup { }

    public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup { }

    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup { }
}

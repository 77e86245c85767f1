// Stand-in for UnityEngine.UI: ScrollRect, LayoutElement, ContentSizeFitter, GridLayoutGroup, and UnityEngine.CanvasGroup; values only, no layout pass.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public sealed class CanvasGroup : Behaviour
    {
        [SerializeField] float m_Alpha = 1f;
        [SerializeField] bool m_Interactable = true;
        [SerializeField] bool m_BlocksRaycasts = true;
        [SerializeField] bool m_IgnoreParentGroups;

        public float alpha { get => m_Alpha; set => m_Alpha = Mathf.Clamp01(value); }
        public bool interactable { get => m_Interactable; set => m_Interactable = value; }
        public bool blocksRaycasts { get => m_BlocksRaycasts; set => m_BlocksRaycasts = value; }
        public bool ignoreParentGroups { get => m_IgnoreParentGroups; set => m_IgnoreParentGroups = value; }
    }
}

namespace UnityEngine.UI
{
    public class ScrollRect : UIBehaviour
    {
        public enum MovementType { Unrestricted = 0, Elastic = 1 }

        [SerializeField] RectTransform m_Content;
        [SerializeField] MovementType m_MovementType = MovementType.Elastic;
        Vector2 m_Velocity;

        public RectTransform content { get => m_Content; set => m_Content = value; }
        public MovementType movementType { get => m_MovementType; set => m_MovementType = value; }
        public Vector2 velocity { get => m_Velocity; set => m_Velocity = value; }
    }

    public class LayoutElement : UIBehaviour
    {
        [SerializeField] float m_MinHeight = -1f;

        public virtual float minHeight { get => m_MinHeight; set => m_MinHeight = value; }
    }

    public class ContentSizeFitter : UIBehaviour
    {
        /// <summary>
        /// Does nothing here. In Unity it resizes the RectTransform's height to its preferred or
        /// minimum size when a vertical fit is set.
        /// </summary>
        public virtual void SetLayoutVertical() { }
    }

    public class GridLayoutGroup : UIBehaviour
    {
        [SerializeField] int m_ConstraintCount = 2;

        public int constraintCount { get => m_ConstraintCount; set => m_ConstraintCount = Mathf.Max(1, value); }
    }
}

/*
 * Places this RectTransform at another RectTransform's half size scaled by anchor, plus an offset.
 * It runs in edit mode too and recomputes on Awake and whenever the other transform reports a
 * change.
 */
using UnityEngine;

[ExecuteInEditMode]
public class PositionRect : MonoBehaviour
{
    #region InspectorStuff
    
    [SerializeField] private RectTransform other;
    [SerializeField] private Vector2 anchor;
    [SerializeField] private Vector2 offset;
    
    #endregion

    #region UnityMethods
    
    public void Awake()
    {
        Position();
    }

    private void Position()
    {
        if (other == null)
        {
            return;
        }
        
        var rectTransform = transform as RectTransform;
        
        // With other at 200×100, anchor (1,-1) and offset (0,10), the local position becomes
        // (100,-40). Only other's size is read, not its position.
        Vector2 halfSize = other.sizeDelta / 2f;
        rectTransform.localPosition = new Vector2(
            halfSize.x * anchor.x, halfSize.y * anchor.y
            ) +
                            offset;
    }

    public void Update()
    {
        // Update when other has change, useful for buttons in popups.
        if (other != null && other.hasChanged)
        {
            Position();                
        }
    }
    #endregion
}

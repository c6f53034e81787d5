/*
 * Drags this object with the pointer across a plane at its pressed depth. OnMouseDown records that
 * depth and the grab offset; OnMouseDrag reprojects the pointer at that depth and adds the offset.
 */
using UnityEngine;

[System.Serializable]
public class MoveScript : MonoBehaviour
{
    /// <summary>
    /// Static, so every instance shares one depth: that of the last object pressed.
    /// </summary>
    public static Vector3 screenPoint;
    private Vector3 offset;
    
    public void OnMouseDown()
    {
        screenPoint = Camera.main.WorldToScreenPoint(transform.position);
    
        offset = transform.position - Camera.main.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, screenPoint.z));
    }
     
    public void OnMouseDrag()
    {
         Vector3 curScreenPoint = new Vector3(Input.mousePosition.x, Input.mousePosition.y, screenPoint.z);
         Vector3 curPosition = Camera.main.ScreenToWorldPoint(curScreenPoint) + offset;
         
         transform.position = curPosition;
    }
    
    public void Update()
    {
    
    }
    
}

/*
 * Raises the static TouchedGun flag when a touch begins over a collider tagged FireTouch,
 * raycasting with no distance limit; nothing here clears it.
 */
using System;
using UnityEngine;

[System.Serializable]
public class Fire : MonoBehaviour
{
   public static bool TouchedGun = false;
   
   public void Update()
   {
      foreach (Touch theTouch in Input.touches)
      {
         Ray ray = Camera.main.ScreenPointToRay(theTouch.position);
         RaycastHit hit;
         
         if(theTouch.phase == TouchPhase.Began && Physics.Raycast(ray, out hit))
         {
            if(hit.collider.gameObject.tag == "FireTouch")
            {
               TouchedGun = true;
            }
         }
      }
   }
}

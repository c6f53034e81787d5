/*
 * Turns presses on cross-promotion objects into actions chosen by the object's tag: opening a
 * bar's link, switching category, choosing or flipping the saved platform, or leaving for level 1.
 * Mouse-up and a touch that begins on this object run the same actions. Choices are only recorded
 * in the static CatName and bChanged and in PlayerPrefs under "Platform"; CrossPromoGetInfo.Update
 * polls bChanged to reload the list. Each instance keeps its own 50-frame cooldown, which limits
 * repeated category and flip actions.
 */
using System;
using UnityEngine;

[System.Serializable]
public class CrossPromoTouchControl : MonoBehaviour
{
    private string SceneNameToLoad = String.Empty;
    public static string PlatformName = "";
    
    /// <summary>
    /// Set here and read by CrossPromoGetInfo, which then clears bChanged. Platform buttons raise
    /// bChanged without touching CatName, so that reload reuses the last chosen category, or none
    /// if no category was chosen yet.
    /// </summary>
    public static string CatName;
    public static bool bChanged;
    
    /// <summary>
    /// Assigned in the Inspector: Dismiss destroys both of these, while the platform choices
    /// destroy only the prompt.
    /// </summary>
    public GameObject CrossPromoScene;
    public GameObject AskPlatformScene;
   
    /// <summary>
    /// Every instance looks up the header TextMesh, since any of them may rewrite it later. With no
    /// platform saved, the header keeps its scene text; any saved value other than android shows
    /// the second heading.
    /// </summary>
    public void Start()
    {
       TopText = (TextMesh)GameObject.Find("_FEATUREDTEXT").GetComponent(typeof(TextMesh));
       
       if(PlayerPrefs.HasKey("Platform"))
        {
            string storedPlatform = PlayerPrefs.GetString("Platform");
            
            if(storedPlatform == "android")
            {
                TopText.text = "Android Featured Apps";
            }
            else
            {
                TopText.text = "Amazon Featured Apps";
            } 
        }
    }
    
   /// <summary>
   /// For app bars this is filled by CrossPromoGetInfo with the first field of a response row; on
   /// other controls it keeps its scene value.
   /// </summary>
   public string theURL;
   
   /// <summary>
   /// The raycast only checks that some collider lies within 10 units along the pointer ray and
   /// does not compare it with this object, since Unity calls OnMouseUp on the collider that was
   /// pressed.
   /// </summary>
   public void OnMouseUp()
   {
         // The red line is drawn only for inspecting the ray in the editor and does not affect the
         // hit test.
         Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
         Debug.DrawRay(ray.origin, ray.direction * 10, Color.red);
         RaycastHit hit;
             
         if(Physics.Raycast(ray, out hit, 10))
         {             
            // A non-empty link opens first and the tag checks still run afterwards, so an object
            // that has both a link and an action tag does both.
            if(theURL!=String.Empty)
            {
               Application.OpenURL(theURL);
            }
            
            // Each category tag stores its name in CatName and raises bChanged. The cooldown drops
            // repeat presses on the same object until Update has counted 50 frames.
            if(this.gameObject.tag == "All")
            {
               if(!bOnCooldown)
               {
                  CatName = "All";
                  
                  bChanged = true;
                  
                  bOnCooldown = true;
               }
            }
            
            if(this.gameObject.tag == "Adult")
            {
                if(!bOnCooldown)
                {
                  CatName = "Adult";
                  
                  bChanged = true;
                  
                  bOnCooldown = true;
                }
            }
            
            if(this.gameObject.tag == "3D")
            {
                if(!bOnCooldown)
                {
                   CatName = "3D";
                   
                   bChanged = true;
                   
                   bOnCooldown = true;
                }
            }
            
            if(this.gameObject.tag == "Games")
            {
                 if(!bOnCooldown)
                 {
                   CatName = "Games";
                   
                   bChanged = true;
                   
                   bOnCooldown = true;
                 }
            }
            
            if(this.gameObject.tag == "Coloring")
            {
                if(!bOnCooldown)
                {
                   CatName = "Coloring";
                   
                   bChanged = true;
                   
                   bOnCooldown = true;
                }
            }
            
            if(this.gameObject.tag == "Children")
            {
                if(!bOnCooldown)
                {
                   CatName = "Children";
                   
                   bChanged = true;
                   
                   bOnCooldown = true;
                }
            }
            if(this.gameObject.tag == "Face")
            {
                if(!bOnCooldown)
                {
                  CatName = "Face";
                  
                  bChanged = true;
                  
                  bOnCooldown = true;
                }
            }
            
            // A platform button saves the choice, requests a reload, removes the prompt and
            // retitles the header. It ignores the cooldown and, unlike ResetPP, leaves CatName as
            // it was.
            if(this.gameObject.tag == "Android")
            {
                PlatformName = "android";
                
                PlayerPrefs.SetString("Platform", PlatformName);

                bChanged = true;
                
                Destroy(AskPlatformScene);
                
                TopText.text = "Android Featured Apps";
            }
            
            if(this.gameObject.tag == "Amazon")
            {
                PlatformName = "amazon";
            
                PlayerPrefs.SetString("Platform", PlatformName);
                                
                bChanged = true;
                
                Destroy(AskPlatformScene);
                
                TopText.text = "Amazon Featured Apps";
            }
            
            // Flips the saved platform and reloads the full list. It needs a saved platform, so
            // before one is chosen it does nothing. A saved android becomes the other value, and
            // anything else, including unexpected strings, becomes android.
            if(this.gameObject.tag == "ResetPP")
            {
                if(PlayerPrefs.HasKey("Platform") && !bOnCooldown)
                {
                    string storedPlatform = PlayerPrefs.GetString("Platform");
                    if(storedPlatform == "android")
                    {
                        storedPlatform = "amazon";
                        
                        PlayerPrefs.SetString("Platform", storedPlatform);
                        
                        CatName = "All";
    
                        bChanged = true;
                        
                        bOnCooldown = true;
                        
                        TopText.text = "Amazon Featured Apps";
                    }
                    else
                    {
                        storedPlatform = "android";
                        
                        PlayerPrefs.SetString("Platform", storedPlatform);
                        
                        CatName = "All";
    
                        bChanged = true;
                        
                        bOnCooldown = true;
                        
                        
                        TopText.text = "Android Featured Apps";
                    }
                }
            }
            
            // Leaves the cross-promotion screen. The static bar list is emptied first so it
            // carries no references into the next level; then the scene roots are destroyed and
            // the build's level 1 is loaded.
            if(this.gameObject.tag == "Dismiss")
            {
                CrossPromoGetInfo.ClearApps();
            
            
                Destroy(CrossPromoScene);
                
                // The prompt is destroyed only if it still exists, because a platform choice may
                // already have removed it.
                if(AskPlatformScene)
                    Destroy(AskPlatformScene);
                    
                Application.LoadLevel(1);
            }
         }
   }
   
   /// <summary>
   /// Kept per instance, so a cooldown on one button does not block another; it is set by category
   /// and flip actions and cleared by Update.
   /// </summary>
   private bool bOnCooldown = false;
   private int FrameCounter = 0;

   private TextMesh TopText;
   
   public void Update () 
   {
      // Escape, which also reports the Android back button, quits the application from any
      // instance.
      if (Input.GetKeyDown(KeyCode.Escape))
      {
          Application.Quit();
      }
      
      // The counter advances only while the cooldown is active and resets when it ends. A press
      // sets the flag, and it clears after 50 counted frames, about 0.83 s at 60 frames per
      // second.
      if(bOnCooldown)
      {
         FrameCounter++;
         
         if(FrameCounter >= 50)
         {
            FrameCounter = 0;
            bOnCooldown = false;
         }
      }
      
      // Every instance scans every touch that began this frame and raycasts up to 50 units. Only
      // the instance whose own collider is hit acts, and several touches in one frame can each
      // trigger it.
      for (int count=0;count<Input.touchCount; count++)
      {
         if(Input.GetTouch(count).phase == TouchPhase.Began)
         {
            Ray ray = Camera.main.ScreenPointToRay(Input.GetTouch(count).position);
            Debug.DrawRay(ray.origin, ray.direction * 10, Color.red);
            RaycastHit hit;
            
            if(Physics.Raycast(ray, out hit, 50))
            {
               // Each block below repeats the hit test and mirrors the matching branch of
               // OnMouseUp, so a change to one input path must also be made in the other.
               if(hit.collider.gameObject == this.gameObject)
               {
                  if(theURL!=String.Empty)
                  {
                     Application.OpenURL(theURL);
                  }
               }
        
               if(hit.collider.gameObject == this.gameObject)
               {
                  if(this.gameObject.tag == "All")
                  {
                     if(!bOnCooldown)
                     {
                        CatName = "All";
                        
                        bChanged = true;
                        
                        bOnCooldown = true;
                     }
                  }
               }
               
               if(hit.collider.gameObject == this.gameObject)
               {
                  if(this.gameObject.tag == "Adult")
                  {
                      if(!bOnCooldown)
                      {
                        CatName = "Adult";
                        
                        bChanged = true;
                        
                        bOnCooldown = true;
                      }
                  }
               }
               
               if(hit.collider.gameObject == this.gameObject)
               {
                  if(this.gameObject.tag == "3D")
                  {
                      if(!bOnCooldown)
                      {
                         CatName = "3D";
                         
                         bChanged = true;
                         
                         bOnCooldown = true;
                      }
                  }
               }
               
               if(hit.collider.gameObject == this.gameObject)
               {
                  if(this.gameObject.tag == "Games")
                  {
                      if(!bOnCooldown)
                      {
                         CatName = "Games";
                         
                         bChanged = true;
                         
                         bOnCooldown = true;
                      }
                  }
               }
               
               if(hit.collider.gameObject == this.gameObject)
               {
                  if(this.gameObject.tag == "Coloring")
                  {
                      if(!bOnCooldown)
                      {
                         CatName = "Coloring";
                         
                         bChanged = true;
                         
                         bOnCooldown = true;
                      }
                  }
               }
               
               if(hit.collider.gameObject == this.gameObject)
               {
                  if(this.gameObject.tag == "Children")
                  {
                      if(!bOnCooldown)
                      {
                         CatName = "Children";
                         
                         bChanged = true;
                         
                         bOnCooldown = true;
                      }
                  }
               }
               
               if(hit.collider.gameObject == this.gameObject)
               {
                  if(this.gameObject.tag == "Face")
                  {
                      if(!bOnCooldown)
                      {
                        CatName = "Face";
                        
                        bChanged = true;
                        
                        bOnCooldown = true;
                      }
                  }
               }
               
               if(hit.collider.gameObject == this.gameObject)
               {
                  if(this.gameObject.tag == "Android")
                  {
                      PlatformName = "android";
                       
                      PlayerPrefs.SetString("Platform", PlatformName);
                       
                      bChanged = true;
                      
                      Destroy(AskPlatformScene);
                      
                      TopText.text = "Android Featured Apps";
                  }
               }
               
               if(hit.collider.gameObject == this.gameObject)
               {
                  if(this.gameObject.tag == "Amazon")
                  {
                      PlatformName = "amazon";
                      
                      PlayerPrefs.SetString("Platform", PlatformName);
                                      
                      bChanged = true;
                      
                      Destroy(AskPlatformScene);
                      
                      TopText.text = "Amazon Featured Apps";
                  }
               }
               
               if(hit.collider.gameObject == this.gameObject)
               {
                   if(this.gameObject.tag == "ResetPP")
                   {
                      if(PlayerPrefs.HasKey("Platform") && !bOnCooldown)
                      {
                          string storedPlatform = PlayerPrefs.GetString("Platform");
                          if(storedPlatform == "android")
                          {
                              storedPlatform = "amazon";
                              
                              PlayerPrefs.SetString("Platform", storedPlatform);
                              
                              CatName = "All";
                
                              bChanged = true;
                              
                              bOnCooldown = true;
                              
                              TopText.text = "Amazon Featured Apps";
                          }
                          else
                          {
                              storedPlatform = "android";
                              
                              PlayerPrefs.SetString("Platform", storedPlatform);
                              
                              CatName = "All";
                
                              bChanged = true;
                              
                              bOnCooldown = true;
                              
                              TopText.text = "Android Featured Apps";
                          }
                      }
                  }
               }
               
               // This is the same exit as on the mouse path: the static bars are cleared before
               // the level changes.
               if(hit.collider.gameObject == this.gameObject)
               {
                  if(this.gameObject.tag == "Dismiss")
                  {
                        CrossPromoGetInfo.ClearApps();
                      
                      
                        Destroy(CrossPromoScene);
                        
                        if(AskPlatformScene)
                            Destroy(AskPlatformScene);
                            
                        Application.LoadLevel(1);
                  }
               }
            }
         }
      }
   }
}

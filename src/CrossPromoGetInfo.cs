/*
 * Fetches a list of promoted apps for the saved market and a chosen category, then builds one bar
 * per app from BarPrefab, stacked downward, with each bar loading its icon in its own coroutine.
 * Start triggers the first load only when a platform is already saved. After that, Update polls
 * the static bChanged and CatName set by CrossPromoTouchControl and reloads. Every load first
 * destroys the bars listed in the static AllPrefabs and restarts a timer that lowers the dismiss
 * bar once.
 */
using System;
using UnityEngine;
using System.Collections;

[System.Serializable]
public class CrossPromoGetInfo : MonoBehaviour
{
    /// <summary>
    /// Shared by all instances and by CrossPromoTouchControl's dismiss action; it holds every bar
    /// Transform built, so ClearApps can destroy their game objects.
    /// </summary>
    public static UnityScript.Lang.Array AllPrefabs = new UnityScript.Lang.Array();
    
    public static void ClearApps() {
        if (AllPrefabs.length>0)
        {
            for (int x = 0; x < AllPrefabs.length; x++)
            {
                Destroy(((Component)AllPrefabs[x]).gameObject);
            }
            AllPrefabs.Clear();
        }
    }
    
    public Transform BarPrefab;
    private Vector3 StartPosition;
    private float Mult = 1;
    public static int numCrossPromo;
    
    private string Platform = String.Empty;
    public GameObject AskPlatform;
    private GameObject DismissBar;
    
    public void Start()
    {
        if(PlayerPrefs.HasKey("Platform"))
        {
            Platform = PlayerPrefs.GetString("Platform");
            
            // When a platform is already saved, the prompt is removed and the full list is loaded;
            // otherwise the prompt stays until a platform button raises bChanged.
            Destroy(AskPlatform);
            
            StartCoroutine(setupForCategory("All"));
        }
        
        DismissBar = GameObject.Find("CrossPromo/_DISMISS");
    }
    
    public string getUNIQUEID()
    {
       return encryptString(iPhoneSettings.uniqueIdentifier);
    }
    
    /// <summary>
    /// Shifts each character up by its 1-based position: "ab" becomes 'a'+1 and 'b'+2, giving "bd".
    /// An empty input returns null, since newString starts as null and the loop never runs.
    /// </summary>
    public string encryptString(string theString)
    {
       string newString = null;
       
       for (int x = 0; x < theString.Length; x++)
       {
              int ascii = theString[x];
              ascii=ascii+(x+1);
              newString+=Convert.ToChar(ascii);
       }
       
       return newString;
    }
    
    public IEnumerator setupForCategory(string cat)
    {
        ClearApps();
        
        // This is read again on every load because the touch controls may have changed the saved
        // platform; with nothing saved, a fixed fallback market is used.
        if(PlayerPrefs.HasKey("Platform"))
            Platform = PlayerPrefs.GetString("Platform");
        else
        {
            Platform = "amazon";
        }
        
        DismissBar = GameObject.Find("CrossPromo/_DISMISS");
        
        StartTimer();
        
        WWW www = new WWW("http://promo.example/android/unity/apps2.php?market=" + Platform + "&kDisplayName=&KBundleID=&kBundleName=&kDesiredCategory=" + cat + "&identifier=" + WWW.EscapeURL(getUNIQUEID()));
        yield return www;
        
        // The response is split on '^'; its second part holds rows separated by ';', and each row
        // holds link, icon address, title and description separated by '|'. A response without '^'
        // builds no bars.
        if (www.isDone && www.text.Contains("^"))
        {
            string[] splitString = www.text.Split('^');
                
            string[] iconSegments = splitString[0].Split(';');
            
            string[] iconSplit = splitString[1].Split(';');
            
            StartPosition = new Vector3(-1.043651f, 1.7f, -4.6f);
            numCrossPromo = iconSplit.Length - 1;
            
            // The last ';' piece is skipped, so "a|b|c|d;e|f|g|h;" gives three pieces and two
            // bars. Each bar sits 1.7/2.96 ≈ 0.574 lower than the one before it, giving y = 1.7,
            // 1.126, 0.551 for i = 0, 1, 2.
            for (int i = 0; i < iconSplit.Length - 1; i++)
            {
                string[] rowSplit = iconSplit[i].Split('|');
                
                //--PARENT OBJECT
                Transform NewProm = (Transform)Instantiate(BarPrefab, new Vector3(StartPosition.x, StartPosition.y - StartPosition.y/2.96f * i, StartPosition.z), Quaternion.identity);
                
                AllPrefabs.Add(NewProm);
                
                //--IMAGE
                Transform IconObj = NewProm.transform.Find("Image");
                
                StartCoroutine(LoadImage(IconObj, rowSplit[1]));
                
                //--TITLE
                Transform TitleText = NewProm.transform.Find("Title");
                TextMesh TitleSetup = TitleText.GetComponent(typeof(TextMesh)) as TextMesh;
                TitleSetup.text = rowSplit[2];
                
                //--DESC
                Transform DescText = NewProm.transform.Find("Description");
                TextMesh DescSetup = DescText.GetComponent(typeof(TextMesh)) as TextMesh;
                DescSetup.text = rowSplit[3];
                
                //--CONTROL
                Transform BarControl = NewProm.transform.Find("AppBar");
                
                CrossPromoTouchControl URLScript = BarControl.GetComponent("CrossPromoTouchControl") as CrossPromoTouchControl;
                if(URLScript)
                {
                    URLScript.theURL = rowSplit[0];
                }
            }
        }
    }
    
    public IEnumerator LoadImage(Transform Icon, string URL)
    {
        WWW ImageURL = new WWW(URL);
        yield return ImageURL;
                 
        if (ImageURL.isDone)
        {
            Icon.renderer.material.mainTexture = ImageURL.texture;
        }
    }
    
    public void Update()
    {
        if(CrossPromoTouchControl.bChanged)
        {
            // StartCoroutine runs the load up to its first yield, including ClearApps and the new
            // request, so clearing the flag afterwards reloads once per change.
            StartCoroutine(setupForCategory(CrossPromoTouchControl.CatName));
            
            CrossPromoTouchControl.bChanged = false;
        }
        
        
        if(bStartTimerUpdate)
            UpdateTimer();
    }
    
    private int startTime;
    private int secondsPassed;
    
    private bool bShowDismiss = false;
    
    private bool bStartTimerUpdate = false;
    
    public void StartTimer()
    {
        startTime = (int)Time.time;
        bStartTimerUpdate = true;
    }
    
    public void UpdateTimer()
    {
        secondsPassed = (int)(Time.time - startTime);
        
        if(!bShowDismiss)
        {
            // More than 4 whole seconds, meaning from 5 on, moves the bar down by 0.575.
            // bShowDismiss is never cleared, so later loads restart the timer without moving the
            // bar again.
            if(secondsPassed > 4)
            {
                Vector3 dismissPosition = DismissBar.transform.position;
                dismissPosition.y -= 0.575f;
                DismissBar.transform.position = dismissPosition;
                
                bShowDismiss = true;
            }
        }
    }
}

using UnityEngine;

/// <summary>
/// On Android it hides this object unless bFreeShop is set. Other platforms always keep it shown.
/// </summary>
public class AndroidIapButtonAdapter : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        if (Application.platform != RuntimePlatform.Android)
            return;
        if (AppData.bFreeShop)
            return;
        
        gameObject.SetActive(false);
    }
}

/*
 * Each frame, shows a particle effect for the equipped weapon only when its inventory cell's
 * Upgrade is 6 or more. colBase[Upgrade - 6] sets the start color, and at
 * AppData.nMaxItemUpgradeCount the gradMax color-over-lifetime gradient is also turned on. A
 * negative nWeapon_Idx or an upgrade below 6 hides the renderer.
 */
using UnityEngine;

public class WeaponUpgradeEffect : MonoBehaviour
{
    [SerializeField] private Color[] colBase = new Color[0];
    [SerializeField] private Gradient gradMax = new Gradient();

    private ParticleSystem ps;
    // Start is called before the first frame update
    void Start()
    {
        ps = gameObject.GetComponent<ParticleSystem>();
    }

    // Update is called once per frame
    void Update()
    {
        var m = ps.main;
        if (AppData.nWeapon_Idx <= -1)
        {
            ps.GetComponent<ParticleSystemRenderer>().enabled = false;
            return;
        }

        var item = AppData.GetItemData(AppData.nWeapon);
        // When the item data is null or the index is past the list, the renderer is left as it
        // was.
        if (item == null || ItemStates.liInven.Count <= AppData.nWeapon_Idx) return;
        
        var inv = ItemStates.liInven[AppData.nWeapon_Idx];
        if (inv.Upgrade < 6)
        {
            ps.gameObject.GetComponent<ParticleSystemRenderer>().enabled = false;
            return;
        }

        ps.gameObject.GetComponent<ParticleSystemRenderer>().enabled = true;
        var col = ps.colorOverLifetime;
        
        // Example: Upgrade 8 takes colBase[2], so colBase needs one entry for each level from 6 up
        // to the maximum.
        m.startColor = new ParticleSystem.MinMaxGradient(colBase[inv.Upgrade - 6]);
        if (inv.Upgrade == AppData.nMaxItemUpgradeCount)
        {
            col.enabled = true;
            
            col.color = new ParticleSystem.MinMaxGradient(gradMax);
        }
        else
        {
            col.enabled = false;
        }
    }
}

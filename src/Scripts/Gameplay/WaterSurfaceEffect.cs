/*
 * Reacts to Weapon objects passing through a trigger. On entry it records the weapon mesh's
 * _TintColor and spawns a splash prefab at the weapon's position. While the weapon stays inside,
 * it fades that tint on each physics contact. The prefab is requested through Addressables in
 * Start and released in OnDestroy; entries before the load finishes spawn nothing.
 */
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;

public class WaterSurfaceEffect : MonoBehaviour
{
    public AssetReference effectAddress;
    private AsyncOperationHandle<GameObject> handle;

    /// <summary>
    /// Shared by all weapons, so these refer to the most recent weapon that entered.
    /// </summary>
    Material mat;
    Color weaponColor;

    private void Start()
    {
        if (effectAddress != null) {
            handle = effectAddress.LoadAssetAsync<GameObject>();
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        var weapon = other.gameObject.GetComponent<Weapon>();
        if (weapon)
        {
            if (other.gameObject.GetComponentInChildren<MeshRenderer>())  
            {
                mat = other.gameObject.GetComponentInChildren<MeshRenderer>().material;
                if (mat != null)
                {
                    if (mat.HasProperty("_TintColor"))
                    {
                        weaponColor = mat.GetColor("_TintColor");
                    }
                }
            }
        }
        
        // Spawns only once the async load has completed; each copy is destroyed after two seconds.
        if(weapon && handle.IsValid() && handle.IsDone) {
            GameObject obj = GameObject.Instantiate(handle.Result);
            obj.transform.position = other.transform.position;

            Destroy(obj, 2f);
        }
    }

    private void OnTriggerStay(Collider other)
    {
        var weapon = other.gameObject.GetComponent<Weapon>();
        if (mat && weapon)
        {
            // Alpha drops by 0.06 per OnTriggerStay call, so a fully opaque tint reaches zero
            // after about 17 physics steps.
            weaponColor.a -= 0.06f;
            mat.SetColor("_TintColor", new Color(weaponColor.r, weaponColor.g, weaponColor.b, weaponColor.a));
        }
    }

    private void OnDestroy() {
        if (handle.IsValid()) Addressables.Release(handle);
    }
}

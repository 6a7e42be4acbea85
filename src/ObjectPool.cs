using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Reuses instances of a prefab: a despawned (inactive) instance is handed out again before a new
/// one is instantiated.
/// </summary>
public class ObjectPool : MonoBehaviour {
    readonly Dictionary<GameObject, List<GameObject>> _pools = new Dictionary<GameObject, List<GameObject>>();

    public static ObjectPool Instance { get; private set; }

    void Awake() {
        Instance = this;
    }

    public GameObject Spawn(GameObject prefab) {
        List<GameObject> pool;
        if (!_pools.TryGetValue(prefab, out pool)) {
            pool = new List<GameObject>();
            _pools.Add(prefab, pool);
        }
        var obj = pool.Find(o => !o.activeSelf);
        if (obj == null) {
            obj = Instantiate(prefab);
            pool.Add(obj);
        }
        obj.SetActive(true);
        return obj;
    }

    public void Despawn(GameObject obj) {
        obj.SetActive(false);
    }
}

// Stand-in for PathologicalGames PoolManager: named pools of reusable placeholder objects (effects are art).
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace PathologicalGames
{
    /// <summary>
    /// Pools register by name. Despawned objects are deactivated once their delay passes and are
    /// then reused by name.
    /// </summary>
    public static class PoolManager
    {
        public static readonly Dictionary<string, SpawnPool> Pools = new Dictionary<string, SpawnPool>();
    }

    public class SpawnPool : MonoBehaviour
    {
        public string poolName = "";
        readonly List<Transform> despawned = new List<Transform>();
        readonly List<(Transform t, float due)> pending = new List<(Transform, float)>();

        void Awake()
        {
            PoolManager.Pools[poolName.Length > 0 ? poolName : gameObject.name] = this;
        }

        // 先复用同名的已回收物体，否则新建一个空白占位物体
        public Transform Spawn(string prefabName, Vector3 pos, Quaternion rot)
        {
            Transform t = despawned.FirstOrDefault(d => d != null && d.name == prefabName);
            if (t == null)
            {
                t = new GameObject(prefabName).transform;
                t.SetParent(transform);
            }
            despawned.Remove(t);
            // rot is ignored here, while PoolManager's Spawn applies the rotation.
            t.position = pos;
            t.gameObject.SetActive(true);
            return t;
        }

        public void Despawn(Transform instance, float seconds)
        {
            pending.Add((instance, Time.time + seconds));
        }

        void Update()
        {
            foreach (var p in pending.Where(p => p.due <= Time.time).ToArray())
            {
                pending.Remove(p);
                p.t.gameObject.SetActive(false);
                despawned.Add(p.t);
            }
        }
    }
}

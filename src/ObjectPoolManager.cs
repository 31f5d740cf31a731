/*
 * Preallocates inactive copies of prefabs grouped by tag and hands them out in turn. Awake
 * publishes the instance, and Start builds one queue per Pool entry, so SpawnFromPool needs Start
 * to have run.
 */
using System.Collections.Generic;
using UnityEngine;

public class ObjectPoolManager : MonoBehaviour
{
    public static ObjectPoolManager Instance;
    public List<Pool> Pools;
    public Dictionary<string, Queue<GameObject>> poolDictionary;

    private void Awake()
    {
        Instance = this;
    }

    // Start is called before the first frame update
    void Start()
    {
        poolDictionary = new Dictionary<string, Queue<GameObject>>();

        foreach(Pool pool in Pools)
        {
            Queue<GameObject> eachPool = new Queue<GameObject>();

            for(int i = 0; i < pool.size; ++i)
            {
                GameObject o = Instantiate(pool.prefab);
                o.SetActive(false);
                eachPool.Enqueue(o);
            }
            // Dictionary.Add throws on a repeated key, so each Pool needs a distinct tag.
            poolDictionary.Add(pool.tag, eachPool);
        }
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    // Functions
    public GameObject SpawnFromPool(string tag, Vector3 position, Quaternion rotation)
    {
        if (!poolDictionary.ContainsKey(tag))
        {
            Debug.LogWarning("Pool with tag " + tag + " doesn't exist.");
            return null;
        }

        // The object goes straight back to the end of the queue, so objects are reused in turn.
        // With size 3, the fourth call returns the first object again. Each pool needs a size of
        // at least 1 for Dequeue to have an object.
        GameObject o = poolDictionary[tag].Dequeue();
        o.SetActive(true);
        o.transform.position = position;
        o.transform.rotation = rotation;
        
        poolDictionary[tag].Enqueue(o);

        return o;
    }

    [System.Serializable]
    public class Pool
    {
        public string tag;
        public GameObject prefab;
        public int size;
    }
}

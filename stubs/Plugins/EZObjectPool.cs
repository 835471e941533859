// Stand-in for the EZ Object Pools plug-in: a pool of inactive copies of one prefab, handed out on request.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace EZObjectPools
{
    public class EZObjectPool : MonoBehaviour
    {
        /// <summary>Set by the scene builder: makes one new instance of the prefab (there are no prefab assets).</summary>
        public Func<GameObject> Template;
        /// <summary>Instances made up-front.</summary>
        public int PoolSize = 10;
        /// <summary>Whether an empty pool makes one more instance instead of failing.</summary>
        public bool AutoResize = true;

        readonly List<GameObject> objects = new List<GameObject>();
        bool filled;

        void Awake() { Fill(); }

        /// <summary>Makes the first PoolSize instances, once the template is known.</summary>
        void Fill()
        {
            if (filled || Template == null) return;
            filled = true;
            for (int i = 0; i < PoolSize; i++) Create();
        }

        GameObject Create()
        {
            GameObject go = Template();
            go.SetActive(false);
            go.transform.SetParent(transform, false);
            objects.Add(go);
            return go;
        }

        /// <summary>Places and activates the first inactive instance; false (obj null) if there is none.</summary>
        public bool TryGetNextObject(Vector3 pos, Quaternion rot, out GameObject obj)
        {
            Fill();
            objects.RemoveAll(o => o == null);
            obj = objects.Find(o => !o.activeSelf);
            if (obj == null && AutoResize && Template != null) obj = Create();
            if (obj == null) return false;
            obj.transform.position = pos;
            obj.transform.rotation = rot;
            obj.SetActive(true);
            return true;
        }

        public bool TryGetNextObject(Vector3 pos, Quaternion rot) => TryGetNextObject(pos, rot, out GameObject _);
    }
}

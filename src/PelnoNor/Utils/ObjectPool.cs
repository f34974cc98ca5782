using System.Collections.Generic;
using UnityEngine;

namespace PelnoNor.Utils
{
	/// <summary>
	/// Copies of a prefab kept under this object: nextPooledObject hands out an inactive copy (a new one
	/// when all are in use), which the caller activates; DisableObject gives it back.
	/// </summary>
	public class ObjectPool : MonoBehaviour
	{
		public GameObject prefab;

		protected readonly List<GameObject> pooledObjects = new List<GameObject>();

		public virtual GameObject nextPooledObject
		{
			get
			{
				foreach (var pooledObject in pooledObjects)
				{
					if (pooledObject != null && !pooledObject.activeSelf)
					{
						return pooledObject;
					}
				}
				return CreatePooledObject();
			}
		}

		protected GameObject CreatePooledObject()
		{
			var pooledObject = Instantiate(prefab);
			pooledObject.transform.SetParent(transform, false);
			pooledObject.SetActive(false);
			pooledObjects.Add(pooledObject);
			return pooledObject;
		}

		/// <summary>
		/// Deactivates a pooled object; with moveToPool it goes back under the pool's transform.
		/// </summary>
		public void DisableObject(GameObject pooledObject, bool moveToPool)
		{
			pooledObject.SetActive(false);
			if (moveToPool)
			{
				pooledObject.transform.SetParent(transform, false);
			}
		}
	}
}

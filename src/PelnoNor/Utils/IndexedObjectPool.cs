using UnityEngine;

namespace PelnoNor.Utils
{
	/// <summary>
	/// A pool handing out its objects in order, whether active or not: SetIndex(0, true) hides them all
	/// and starts over, so a list can be refilled from the first object.
	/// </summary>
	public class IndexedObjectPool : ObjectPool
	{
		private int _index;

		public override GameObject nextPooledObject
		{
			get
			{
				var pooledObject = _index < pooledObjects.Count ? pooledObjects[_index] : CreatePooledObject();
				_index++;
				return pooledObject;
			}
		}

		public void SetIndex(int index, bool disableFollowing)
		{
			_index = index;
			if (disableFollowing)
			{
				for (int i = index; i < pooledObjects.Count; i++)
				{
					pooledObjects[i].SetActive(false);
				}
			}
		}
	}
}

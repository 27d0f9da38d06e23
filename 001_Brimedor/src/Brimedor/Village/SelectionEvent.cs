using UnityEngine.Events;

namespace Brimedor.Village {
	/// <summary>
	/// Raised with the previously selected entity and the new one; either can be null.
	/// </summary>
	public class SelectionEvent : UnityEvent<VillageEntity, VillageEntity> { }
}

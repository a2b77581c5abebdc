using UnityEngine;

namespace UnityToolbag {
	/// <summary>
	/// Applied to a string field to present a dropdown list of sorting layers in the editor. The string value of the
	/// sorting layer is stored in the field.
	/// </summary>
	public class SortingLayerAttribute : PropertyAttribute
	{
	}

	/// <summary>
	/// Empty component; only the editor menu entry is defined here.
	/// </summary>
	[AddComponentMenu("UnityToolbag/Sorting Layer Exposed")]
	public class SortingLayerExposed : MonoBehaviour
	{
	}
}

// Stand-in for Unity's canvas components and text anchors: kept state only, nothing drawn.
namespace UnityEngine
{
	public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

	public class Canvas : Behaviour
	{
	}

	public class CanvasGroup : Behaviour
	{
		public bool interactable = true;
	}
}

// Stand-in for Unity's UI event system: the UI behaviour base with its overridable lifecycle, and pointer data.
namespace UnityEngine.EventSystems
{
	public abstract class UIBehaviour : MonoBehaviour
	{
		protected virtual void Awake()
		{
		}

		protected virtual void OnEnable()
		{
		}

		protected virtual void Start()
		{
		}

		protected virtual void OnDisable()
		{
		}

		public bool IsActive()
		{
			return enabled && gameObject.activeInHierarchy;
		}
	}

	public class PointerEventData
	{
		public enum InputButton { Left, Right, Middle }

		public InputButton button;
	}
}

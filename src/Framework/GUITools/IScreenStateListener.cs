/*
 * Callbacks that receive the UIFlowScreen that was just shown or hidden.
 */
using UnityEngine;

namespace DorreMex.Framework.GUITools
{
	public interface IScreenStateListener
	{
		void OnScreenShown(UIFlowScreen screen);
		void OnScreenHidden(UIFlowScreen screen);
	}
}

/*
 * Contract for objects that take input: a reset, plus press, move, hold and release notifications,
 * each carrying an input id, a position and a timestamp.
 */
using UnityEngine;

namespace DorreMex.Framework.Controls
{
	public interface IControllable 
	{
		void ResetInputs();
		
		void NotifyInputPressed(int inputId, Vector2 position, float timeStamp);
		void NotifyInputMoved(int inputId, Vector2 position, float timeStamp);
		void NotifyInputHeld(int inputId, Vector2 position, float timeStamp);
		void NotifyInputReleased(int inputId, Vector2 position, float timeStamp);
	}
}

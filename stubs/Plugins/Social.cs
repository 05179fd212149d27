// Stand-in for the native sharing plug-ins (Android share intent, iOS social manager): what is shared is printed.
using UnityEngine;

public static class AndroidSocialGate
{
	public static void StartShareIntent( string caption, string message, Texture2D texture, string subject )
	{
		Debug.Log( "[Share] " + message + " (" + texture.width + "x" + texture.height + " picture)" );
	}
}

public class IOSSocialManager
{
	public static IOSSocialManager Instance { get; } = new IOSSocialManager();

	public void ShareMedia( string message, Texture2D texture )
	{
		Debug.Log( "[Share] " + message + " (" + texture.width + "x" + texture.height + " picture)" );
	}
}

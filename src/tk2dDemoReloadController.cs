using UnityEngine;

[AddComponentMenu("2D Toolkit/Demo/tk2dDemoReloadController")]
/// <summary>
/// Simple demo scene restarter.
/// </summary>
public class tk2dDemoReloadController : MonoBehaviour 
{
	// events
	void Reload()
	{
		// Reloads whichever scene is currently loaded, which restarts the demo from its initial
		// state.
		Application.LoadLevel( Application.loadedLevel );
	}
}

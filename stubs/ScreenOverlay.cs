// Stand-in for Unity Standard Assets' image effect UnityStandardAssets.ImageEffects.ScreenOverlay: plain replacement so the
// game's scripts run without Unity. Nothing is drawn; the game fades the overlay through intensity, which is kept for the host.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
	/// <summary>
	/// Only intensity exists here; Unity's version also has a blend mode, a texture and a shader.
	/// </summary>
	public class ScreenOverlay : MonoBehaviour
	{
		public float intensity = 1f;
	}
}

/*
 * Swaps the background material's texture by mode: Town uses an inspector texture, while Pve and
 * Boss load textures from Resources/Background by configurable name.
 */
using UnityEngine;

public class BackgroundManagers : MonoBehaviour
{
	[HideInInspector]
	public static BackgroundManagers self;

	public Material mBackgroundMaterial;
	public Texture2D backgroundTown;
	public string backgroundPveName = "background_pve";
	public string backgroundBossName = "background_boss";

	void Awake()
	{
		self = this;
	}

	public void SetBackgroundMap(BackgroundMapMode mapMode)
	{
		string TextureName = string.Empty;

		switch (mapMode)
		{
			case BackgroundMapMode.Town:
				mBackgroundMaterial.mainTexture = backgroundTown;
				Resources.UnloadUnusedAssets();
				return;
			case BackgroundMapMode.Pve:
				TextureName = backgroundPveName;
				break;
			case BackgroundMapMode.Boss:
				TextureName = backgroundBossName;
				break;
		}

		Texture2D mTexture = Resources.Load("Background/" + TextureName) as Texture2D;

		mBackgroundMaterial.mainTexture = mTexture;
		
        mTexture = null;
		
		// Runs after the swap so that the texture the material no longer references can be
		// unloaded.
		Resources.UnloadUnusedAssets();
	}
}

/*
 * When enabled, destroys its whole GameObject if the build type is active; otherwise it removes
 * only itself.
 */
using UnityEngine;

using game;

public class DestroyIf : MonoBehaviour {

	[SerializeField]
	BUILDS_TYPE NeedBuildType;

	void OnEnable()
	{
		if (!GameController.IsTypeActive(NeedBuildType))
		{
			DestroyImmediate(this);
			return;
		}

		DestroyImmediate(gameObject);
	}
}

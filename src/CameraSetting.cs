/*
 * Makes the attached camera sort transparent objects along a fixed custom axis, also in edit mode.
 */
using UnityEngine;

[ExecuteInEditMode]
public class CameraSetting : MonoBehaviour
{
	void Start()
	{
		var camera = gameObject.GetComponent<Camera>();
		camera.transparencySortMode = TransparencySortMode.CustomAxis;
		camera.transparencySortAxis = new Vector3(0.0f, 1.0f, -0.26f);
	}
}

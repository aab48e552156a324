/*
 * Each frame, including in edit mode, turns this object so its forward and up axes match the main
 * camera's.
 */
using UnityEngine;

[ExecuteInEditMode]
public class Billboard : MonoBehaviour
{
	private Camera mainCamera;

	private void Start()
	{
		this.mainCamera = Camera.main;
	}

	private void Update()
	{
		base.transform.LookAt(base.transform.position + this.mainCamera.transform.rotation * Vector3.forward, this.mainCamera.transform.rotation * Vector3.up);
	}
}

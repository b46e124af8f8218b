/*
 * Keeps this object on the main camera's forward axis just inside the near or far clip plane,
 * scaled to span the view there, and recomputes this on each camera position or zoom notification.
 */
using UnityEngine;
using SollaVik;
using Zalvivo;

[ExecuteInEditMode]
public class PositionAtFarFrustum : MonoBehaviour 
{
    public bool isNearPlane = false;

	Camera cam;

	void Start()
	{
		Messenger.AddListener<NCameraPositionChange>(OnCamPosChange);
		Messenger.AddListener<NCameraZoomChange>(OnCamZoomChange);
	}

	void OnDestroy()
	{
		Messenger.RemoveListener<NCameraPositionChange>(OnCamPosChange);
		Messenger.RemoveListener<NCameraZoomChange>(OnCamZoomChange);
	}

	void OnCamPosChange(NCameraPositionChange msg)
	{
		UpdatePlane();
	}

	void OnCamZoomChange(NCameraZoomChange msg)
	{
		UpdatePlane();
	}

	void UpdatePlane()
	{
		if (cam == null)
			cam = Camera.main;
		
		float distanceFromCam;
		if (isNearPlane)
			distanceFromCam = cam.nearClipPlane + 0.01f;
		else
			distanceFromCam = cam.farClipPlane - 0.01f;

		//Translate position
		transform.position = cam.transform.position + cam.transform.forward * distanceFromCam;

		//Scale quad
		float frustumHeight = Mathf.Tan(cam.fieldOfView * Mathf.Deg2Rad * 0.5f) * distanceFromCam * 2f;
		// Height is 2·d·tan(fov/2), so fov 60 at d 100 gives about 115.5, a z scale of about 11.55
		// and an x scale of about 11.55 × aspect; y stays zero.
		transform.localScale = new Vector3(frustumHeight * cam.aspect, 0f, frustumHeight) / 10f;
	}
}

/*
 * Streams the first webcam device, requested at 1280x720, onto the Player object's material. Every
 * frame it rescales that plane to the video's aspect ratio and mirrors it per the flip flags;
 * SwitchCamera cycles through the devices.
 */
using UnityEngine;
public class CameraController : MonoBehaviour {

	public WebCamTexture mCamera;
	public bool flipWidth=false;
	public bool flipHeight=false;
	
	private WebCamDevice[] devices;
	private int deviceID;
	private GameObject plane;
	public Quaternion baseRotation;
	// Use this for initialization
	void Start() {
		devices = WebCamTexture.devices;
		Debug.Log("Script has been started");
		plane = GameObject.Find("Player");
		mCamera = new WebCamTexture(1280,720);
		// deviceID starts at 0, matching this first device, so SwitchCamera moves on to index 1.
		mCamera.deviceName = devices[0].name;
		
		Debug.Log ("camara detectada: "+devices[0].name);
		
		plane.renderer.material.mainTexture = mCamera;
		baseRotation = plane.transform.rotation;
		mCamera.Play();
		
		flipWidth = false;
		flipHeight = false;
	}
	
	void Update() {
		
		
		float scaleVideo =1;
		// For example, a 1280x720 feed gives a ratio of 1.78, so the plane's x scale is 1.42 and
		// its z scale 0.8.
		float aspectRatio = (float)mCamera.width/mCamera.height;
		int scaleX = 1;
		int scaleY = 1;
		
		if (flipWidth) 
		{
			scaleX = -1;
		}
		if(flipHeight)
		{
			scaleY = -1;
		}
		
		plane.transform.localScale = new Vector3( aspectRatio*0.8f * scaleX , 1, scaleVideo*0.8f * scaleY );
		
	}
	
	//switch between cameras
	public void SwitchCamera()
	{
		deviceID++;
		
		if(deviceID >= devices.Length)
			deviceID = 0;
		
		mCamera.Stop();
		mCamera.deviceName = devices[deviceID].name;
		mCamera.Play();
		
		// A front-facing device is mirrored along the plane's z scale.
		if (devices[deviceID].isFrontFacing)
		{
			flipWidth = false;
			flipHeight = true;
		}
		else
		{
			flipWidth = false;
			flipHeight = false;
		}
	}
	

}

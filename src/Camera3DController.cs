using UnityEngine;
   
  public class Camera3DController : MonoBehaviour
   {

        
       // for OnMouseDown & OnMouseDrag
    Vector3 screenPoint, offset; int drag;
    Vector3 currentpos;
    float xScrollPos;
    float xSlip;
    float ySlip;
    float yScrollPos;
    GameEditorLogic gameLogic;

   void Start () {
    drag = 0;
    xScrollPos = 0;
    yScrollPos = 0;

        gameLogic = GameObject.Find("GameLogic").GetComponent<GameEditorLogic>();

        enabled = false;
   }
 
   // rotate by drag
   public void mouseControl() {
 
     if (Input.GetMouseButtonDown(0)) {
        if(drag == 0) {
          drag = 1;
          currentpos = Input.mousePosition;
        }  
     }
  
     if(drag == 1)
       {	
         transform.position = Input.mousePosition - currentpos;
         currentpos = Input.mousePosition;
        }
   
  
    if(Input.GetMouseButtonUp(0)) {
      drag = 0;
      transform.position = Vector3.zero;
    }
   }
  
         
   // Update... 
   void Update () {

        if (enabled && !gameLogic.draggingOnPhysics)
        {
            mouseControl();

            if (transform.position.x != 0)
            {
                xSlip = transform.position.x;            
            }
            else
            {
                if (xSlip > .1f)
                {
                    xSlip -= .2f;
                }
                if (xSlip < -.1f)
                {
                    xSlip += .2f;
                }
                if (xSlip < .2f && xSlip > -.2f)
                {
                    xSlip = 0f;
                }
            }

            if (transform.position.y != 0)
            {
                ySlip = transform.position.y;
            }
            else
            {
                if (ySlip > .1f)
                {
                    ySlip -= .2f;
                }
                if (ySlip < -.1f)
                {
                    ySlip += .2f;
                }
                if (ySlip < .2f && ySlip > -.2f)
                {
                    ySlip = 0f;
                }
            }

            xScrollPos -= xSlip;
            yScrollPos -= ySlip;

#if UNITY_ANDROID
            float z = 1f;
#else
            float z = 512f / Screen.width;
#endif
            // Se limita la posibilidad de mover de 0 a 90º como en el editor de colliders.
            if (yScrollPos*z<0)
            {
                ySlip = 0;
                yScrollPos = (0/z);
            }

            if (yScrollPos*z > 90)
            {
                ySlip = 0;
                yScrollPos = (90/z);
            }

            Vector3 EulerAngles = new Vector3(yScrollPos*z, xScrollPos*z, 0);
            GameObject.Find("CameraSpin").transform.localEulerAngles = EulerAngles;          
        }
   }
 }

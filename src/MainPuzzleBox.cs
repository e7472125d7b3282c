/*
 * Holds one puzzle box made of two hinged triangles. It tracks a size step from 0 to 3, applies
 * the matching transform scale and depth, rotates both hinges together, and packs its state into
 * MainBoxData for saving. Awake needs a GamePuzzleLogic object in the scene because the starting
 * size comes from it. Every size change reapplies depth and cube sizes and then snaps the hinges
 * with FixRotation.
 */
using UnityEngine;

public class MainPuzzleBox : MonoBehaviour {

    private int scale;
    private float[] scales;   // 1,1,2,2
    private string material = "none";
    private GamePuzzleLogic gameLogic;
    public ItemTexturePuzzleLogic relatedItem;
    public HotSpot spot; // used for edition
    public float correctX, correctY;

    
    private void Awake() {
        // Only steps 1 and 3 read this table, giving scales 1 and 2. Steps 0 and 2 use the
        // hard-coded 0.99 and 1.99 instead.
        scales = new float[] { 1, 1, 2, 2 };
        gameLogic = GameObject.Find("GamePuzzleLogic").GetComponent<GamePuzzleLogic>();
        ChangeSize(gameLogic.GetDefaultSize());
  
    }

    private void Start() {
    }

    private void Update() {
    }

    /// <summary>
    /// Each hinge angle is saved as the z component of that hinge's local Euler angles.
    /// </summary>
    public MainBoxData GetSerializableData() {
        return new MainBoxData {
            scale = scale,
            material = material,
            position = transform.localPosition,
            hinge1Angle = transform.FindChild("Hinge1").localEulerAngles.z,
            hinge2Angle = transform.FindChild("Hinge2").localEulerAngles.z,
        };
    }

    public void SetQBoxColliders(bool enabled)
    {
        // Turns both triangles' polygon colliders on or off together.
        transform.FindChild("Hinge1").FindChild("Triangle1").GetComponent<PolygonCollider2D>().enabled=enabled;
        transform.FindChild("Hinge2").FindChild("Triangle2").GetComponent<PolygonCollider2D>().enabled=enabled;
    
    }
    /// <summary>
    /// Both hinges get the same direction, so the two triangles turn as a pair.
    /// </summary>
    public void NextRotation (bool rotatesLeft)
    {
        transform.FindChild("Hinge1").gameObject.GetComponent<Hinge>().NextRotation(rotatesLeft);
        transform.FindChild("Hinge2").gameObject.GetComponent<Hinge>().NextRotation(rotatesLeft);

    }
    public void FixRotation ()
    {
        transform.FindChild("Hinge1").gameObject.GetComponent<Hinge>().FixRotation();
        transform.FindChild("Hinge2").gameObject.GetComponent<Hinge>().FixRotation();
    }

    public int GetSize()
    {
        return scale;
    }

    /// <summary>
    /// An argument of -1 steps to the next size, and any other value is set directly. Results of 4
    /// or more wrap to 0. Example: at step 3 with no argument, scale becomes 4, wraps to 0 and gets
    /// local scale 0.99.
    /// </summary>
    public void ChangeSize(int value=-1)
    {

        if (value==-1)
        {
            scale++;
        }
        else
        {
            scale = value;
        }
        
        Debug.Log("scale " + scale);
        if (scale >= 4)
            scale = 0;

        if (scale == 0)
        {
            // parchea el error del z fighting
            gameObject.transform.localScale = new Vector3(0.99f, 0.99f, 1f);
        }
        else
        {
            if (scale == 2)
                // parchea el error del z fighting
                gameObject.transform.localScale = new Vector3(1.99f, 1.99f, 1);
            else
                gameObject.transform.localScale = new Vector3(scales[scale], scales[scale], 1);
        }
        SetZByScale();
        FixRotation();
    }

    /// <summary>
    /// Each size step moves the box 0.1 closer on z and adds 0.09 to the cube's y scale. The cube's
    /// local z is set 0.01 past that y scale. Example: step 2 gives z -0.2, y scale 1.18 and local
    /// z 1.19. Any step outside 1 to 3 gets the step-0 values.
    /// </summary>
    public void SetZByScale()
    {
        float z = 0;
        Vector3 newScale = new Vector3(0.5f, 1f, 0.5f);
        Vector3 newPos = new Vector3(0, 0, 1.01f);

        if (scale == 1)
        {
            z = -0.1f;
            newScale = new Vector3(0.5f, 1.09f, 0.5f);
            newPos = new Vector3(-0.01f, -0.01f, 1.1f);
        }

        if (scale == 2)
        {

            z = -0.2f;
            newScale = new Vector3(0.5f, 1.18f, 0.5f);
            newPos = new Vector3(0f, 0f, 1.19f);
        }

        if (scale == 3)
        {
            z = -0.3f;
            newScale = new Vector3(0.5f, 1.27f, 0.5f);
            newPos = new Vector3(-0.01f, -0.01f, 1.28f);
        }

        transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, z);
        Transform cubeLow = transform.FindChild("Hinge1").FindChild("Triangle1").FindChild("Cube_Low");
        Transform cubeHigh = transform.FindChild("Hinge2").FindChild("Triangle2").FindChild("Cube_High");
        
        // Only cubeLow is checked; cubeHigh is assumed present whenever cubeLow is.
        if(cubeLow)        
        {
            cubeLow.localScale = newScale;
            cubeHigh.localScale = newScale;

            cubeLow.localPosition = newPos;
            cubeHigh.localPosition = newPos;
        }
            

    }

   
}

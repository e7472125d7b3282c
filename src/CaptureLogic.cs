/*
 * Captures a square region of a live webcam image into one of four texture slots, each shown as a
 * lower and an upper half, and saves the halves as PNG files that Start reloads when the scene
 * opens. SetZoom and the capture quad set the region's size and position, SetTexture and
 * SetSimetric pick the slot and cycle its mode, and CapturePressed reads the webcam pixels, flips
 * them by the camera's flags, cuts them into triangles and writes both halves. Pixel arrays are
 * square and row-major from the bottom row, indexed row * width + column, as Unity's GetPixels
 * returns them. currentTexture is the shared state: it selects the slot's UI objects, its mode
 * entry and its file names.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using System;

public class CaptureLogic : MonoBehaviour
{

    public AudioClip clickSound;
    public AudioClip audioButton;

    /// <summary>
    /// Which triangle of the capture a slot takes from the camera; the other half is derived from
    /// it, while Both takes each half from the camera. The per-slot array below has five entries so
    /// it can be indexed directly by slot numbers 1 to 4.
    /// </summary>
    private enum CaptureMode { Lower = 0, Upper = 1, Both = 2 }

    /// <summary>
    /// Selected slot, 1 to 4, read by CapturePressed and Save to choose the Textura object, the
    /// mode entry and the file name suffix.
    /// </summary>
    private int currentTexture;

    public Texture2D defaultTexture;

    /// <summary>
    /// Side of the capture square as a fraction of the webcam height, kept in step with the
    /// ZoomScroll bar by SetZoom.
    /// </summary>
    public float captureAreaScale = 1.0f;

    /// <summary>
    /// 0: lower
    /// 1: upper
    /// 2: both
    /// </summary>
    private CaptureMode[] captureMode = new CaptureMode[] { CaptureMode.Both, CaptureMode.Both, CaptureMode.Both, CaptureMode.Both, CaptureMode.Both };
    // Use this for initialization
    void Start()
    {
        currentTexture = 1;

        Debug.Log(System.Attribute.IsDefined(typeof(Color), typeof(System.SerializableAttribute)));

        GameObject zoomScroll = GameObject.Find("ZoomScroll");
        captureAreaScale = zoomScroll.GetComponent<UIScrollBar>().value;

            // Restores every slot from its saved PNGs; Load falls back to defaultTexture when a
            // file is missing, so a slot without files shows that texture.
            for (int i = 1; i < 5; i++)
        {
            Texture2D t = Load(i, "low");
            Texture2D t2 = Load(i, "up");
            if (t != null)
            {
                UITexture texLow = GameObject.Find("Textura" + i).transform.FindChild("Tex_Low").gameObject.GetComponent<UITexture>();
                texLow.mainTexture = t;
            }
            if (t2 != null)
            {
                UITexture texUp = GameObject.Find("Textura" + i).transform.FindChild("Tex_Up").gameObject.GetComponent<UITexture>();
                texUp.mainTexture = t2;
            }
        }
    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// Stops the webcam feed before leaving for the Menu scene.
    /// </summary>
    public void GoBack()
    {
        GameObject.Find("Main Camera").GetComponent<CameraController>().mCamera.Stop();
        Application.LoadLevel("Menu");
    }

    /// <summary>
    /// Coroutine: the yield waits for the unload to finish, so the garbage collection afterwards
    /// can reclaim what it freed before Menu loads.
    /// </summary>
    public IEnumerator UnloadAllAssetsAndStart()
    {
        // First unload all unused assets
        AsyncOperation asyncOp = Resources.UnloadUnusedAssets();
        yield return asyncOp;
        // After doing that, we can clean up memory leftovers
        System.GC.Collect();
        Application.LoadLevel("Menu");
    }

    /// <summary>
    /// Capture the selected area and paste it on the current texture slot
    /// </summary>
    public void CapturePressed()
    {
        NGUITools.PlaySound(clickSound, 1f, 1f);

        // The capture size is the webcam height times the zoom fraction, truncated: a 480 pixel
        // tall feed at 0.5 gives a 240 by 240 square.
        int height = (GameObject.Find("Player").renderer.material.mainTexture as WebCamTexture).height;

        int finalSize = (int)(height * captureAreaScale);

        int posX, posY;
        Vector2 captureArea = GameObject.Find("CaptureQuad").GetComponent<CaptureQuadDrag>().GetPixelPositions();
        posX = (int)captureArea.x;
        posY = (int)captureArea.y;
        Debug.Log("TAMAÑO CAPTURA: " + posX + ", " + posY + " : " + finalSize + ", " + finalSize);

        Texture2D texRecortada = new Texture2D(finalSize, finalSize);
        Texture2D texRecortadaMIRROR = new Texture2D(finalSize, finalSize);



        Color[] rec;


        // Raw block whose bottom-left corner is at posX, posY in the webcam image.
        rec = (GameObject.Find("Player").renderer.material.mainTexture as WebCamTexture).GetPixels(posX, posY, finalSize, finalSize);

        // A second read of the same block, turned 180 degrees by flipping both axes, gives a
        // separate array, so the in-place crops below never change rec and miniatura together.
        Color[] miniatura = FlipMatrix((GameObject.Find("Player").renderer.material.mainTexture as WebCamTexture).GetPixels(posX, posY, finalSize, finalSize), true, true, finalSize);

        bool flipxpr = false;
        bool flipypr = false;

        flipxpr = GameObject.Find("Main Camera").GetComponent<CameraController>().flipWidth;
        flipypr = GameObject.Find("Main Camera").GetComponent<CameraController>().flipHeight;

        // FlipMatrix returns its input unchanged when both flags are false, so rec can still be
        // the array GetPixels returned.
        rec = FlipMatrix(rec, flipxpr, flipypr, finalSize);
        miniatura = FlipMatrix(miniatura, flipxpr, flipypr, finalSize);

        // Each array keeps only its bottom-left triangle and the rest becomes transparent; on the
        // turned copy that triangle holds the capture's top-right half.
        CropUpperTriangle(rec, finalSize);
        CropUpperTriangle(miniatura, finalSize);

        // Only one of these three blocks runs, because the mode does not change between the
        // checks. Both: the lower half comes from rec and the upper half from the turned copy,
        // each a different triangle of the capture.
        if (captureMode[currentTexture] == CaptureMode.Both)
        {
            texRecortada.SetPixels(0, 0, finalSize, finalSize, rec);
            texRecortada.Apply();
            texRecortadaMIRROR.SetPixels(0, 0, finalSize, finalSize, miniatura);
            texRecortadaMIRROR.Apply();

            UITexture texLow = GameObject.Find("Textura" + currentTexture).transform.FindChild("Tex_Low").gameObject.GetComponent<UITexture>();
            UITexture texUp = GameObject.Find("Textura" + currentTexture).transform.FindChild("Tex_Up").gameObject.GetComponent<UITexture>();
            texLow.mainTexture = texRecortada;
            texUp.mainTexture = texRecortadaMIRROR;

            Save(rec, "low", finalSize);
            Save(miniatura, "up", finalSize);
        }
        // Lower: the camera's turned copy is discarded and the upper half becomes rec mirrored
        // across its main diagonal, so both halves show the same triangle.
        if (captureMode[currentTexture] == CaptureMode.Lower)
        {
            texRecortada.SetPixels(0, 0, finalSize, finalSize, rec);
            texRecortada.Apply();
            miniatura = FlipRotateMatrix(rec, finalSize);
            CropUpperTriangle(miniatura, finalSize);
            texRecortadaMIRROR.SetPixels(0, 0, finalSize, finalSize, miniatura);
            texRecortadaMIRROR.Apply();

            UITexture texLow = GameObject.Find("Textura" + currentTexture).transform.FindChild("Tex_Low").gameObject.GetComponent<UITexture>();
            UITexture texUp = GameObject.Find("Textura" + currentTexture).transform.FindChild("Tex_Up").gameObject.GetComponent<UITexture>();
            texLow.mainTexture = texRecortada;
            texUp.mainTexture = texRecortadaMIRROR;

            Save(rec, "low", finalSize);
            Save(miniatura, "up", finalSize);
        }
        // Upper: the reverse of Lower, with the lower half rebuilt as the turned copy mirrored
        // across its main diagonal.
        if (captureMode[currentTexture] == CaptureMode.Upper)
        {
            rec = FlipRotateMatrix(miniatura, finalSize);
            CropUpperTriangle(rec, finalSize);
            texRecortada.SetPixels(0, 0, finalSize, finalSize, rec);
            texRecortada.Apply();
            texRecortadaMIRROR.SetPixels(0, 0, finalSize, finalSize, miniatura);
            texRecortadaMIRROR.Apply();

            UITexture texLow = GameObject.Find("Textura" + currentTexture).transform.FindChild("Tex_Low").gameObject.GetComponent<UITexture>();
            UITexture texUp = GameObject.Find("Textura" + currentTexture).transform.FindChild("Tex_Up").gameObject.GetComponent<UITexture>();
            texLow.mainTexture = texRecortada;
            texUp.mainTexture = texRecortadaMIRROR;

            Save(rec, "low", finalSize);
            Save(miniatura, "up", finalSize);
        }

        
    }

    //============================================================================================================
    /// <summary>
    /// Save texture to PNG file.
    /// </summary>
    /// <param name="colorMatrix">One dimensional array of color. Length should be width*width</param>
    /// <param name="lowup">'low' for the lower texture or 'up' for the upper texture</param>
    /// <param name="width">Width if the texture.</param>
    /// <param name="fileName">File name without extension (.png).</param>
    public void Save(Color[] colorMatrix, string lowup, int width, string fileName = "textura")
    {
        // The path is built from currentTexture rather than a parameter, so slot 2's lower half
        // goes to textura2low.png, the same name Load builds from its index; colorMatrix must hold
        // width*width colors for SetPixels.
        Texture2D tex = new Texture2D(width, width, TextureFormat.ARGB32, false);
        tex.SetPixels(colorMatrix);
        tex.Apply();

        byte[] pngBytes = tex.EncodeToPNG();
        // Only the encoded bytes are kept, so the temporary texture is destroyed right away.
        Destroy(tex);
        // Any earlier capture for this slot and half is deleted before the new bytes are written.
        if (File.Exists(Application.persistentDataPath + "/" + fileName + currentTexture + lowup + ".png"))
        {
            File.Delete(Application.persistentDataPath + "/" + fileName + currentTexture + lowup + ".png");
        }
        File.WriteAllBytes(Application.persistentDataPath + "/" + fileName + currentTexture + lowup + ".png", pngBytes);
        Debug.Log("png saved to " + Application.persistentDataPath);
    }

    /// <summary>
    /// width only sizes the placeholder texture; LoadImage resizes it to the PNG's own dimensions.
    /// </summary>
    public Texture2D Load(int i, string lowup, int width = 2, string fileName = "textura")
    {
        if (File.Exists(Application.persistentDataPath + "/" + fileName + i + lowup + ".png"))
        {
            byte[] pngBytes = File.ReadAllBytes(Application.persistentDataPath + "/" + fileName + i + lowup + ".png");
            Texture2D tex = new Texture2D(width, width);
            tex.LoadImage(pngBytes);
            return tex;
        }
        else
        {
            return defaultTexture;
        }
    }

    //============================================================================================================

    /// <summary>
    /// Save texture to a binary file.
    /// </summary>
    /// <param name="colorMatrix">One dimensional array of color. Length should be width*width</param>
    /// <param name="width">Width if the texture.</param>
    /// <param name="fileName">File name with extension (.dat).</param>
    public void SaveBin(Color[] colorMatrix, int width, string fileName = "textura.dat")
    {
        // File layout: int width, int color count (-1 for null), then four floats r, g, b, a per
        // color; width 2 with four colors gives 4 + 4 + 4 * 16 = 72 bytes.
        FileStream stream = File.Create(Application.persistentDataPath + "/" + fileName);
        BinaryWriter Bw = new BinaryWriter(stream);
        TextureData Data = new TextureData();
        Data.color = colorMatrix;
        Data.width = width;
        Bw.Write(Data.width);
        Bw.Write(Data.color == null ? -1 : Data.color.Length);
        if (Data.color != null)
        {
            for (int i = 0; i < Data.color.Length; i++)
            {
                Bw.Write(Data.color[i].r);
                Bw.Write(Data.color[i].g);
                Bw.Write(Data.color[i].b);
                Bw.Write(Data.color[i].a);
            }
        }
        Debug.Log(Data.color);
        Bw.Close();
    }

    /// <summary>
    /// Load data from binary file.
    /// </summary>
    /// <param name="fileName">File name with extension (.dat).</param>
    /// <returns>Object with color and width attributes.</returns>
    public TextureData LoadBin(string fileName = "textura.dat")
    {
        Debug.Log("Loading " + Application.persistentDataPath + "/" + fileName);

        if (File.Exists(Application.persistentDataPath + "/" + fileName))
        {
            FileStream stream = File.Open(Application.persistentDataPath + "/" + fileName, FileMode.Open);
            BinaryReader Br = new BinaryReader(stream);
            TextureData Data = new TextureData();
            // Fields are read in the order SaveBin wrote them; a negative length leaves color
            // null.
            Data.width = Br.ReadInt32();
            int length = Br.ReadInt32();
            if (length >= 0)
            {
                Data.color = new Color[length];
                for (int i = 0; i < length; i++)
                {
                    Data.color[i] = new Color(Br.ReadSingle(), Br.ReadSingle(), Br.ReadSingle(), Br.ReadSingle());
                }
            }
            Br.Close();
            return Data;
        }
        // A missing file returns null rather than an empty TextureData.
        return null;
    }

    //============================================================================================================

    private Color[] FlipMatrix(Color[] mat, bool flipx, bool flipy, int ancho)
    {
        // Both flips turn the square 180 degrees: with ancho 3, ret[0] takes mat[8] and ret[4]
        // keeps mat[4].
        if (flipx && flipy)
        {
            Color[] ret = new Color[mat.Length];
            for (int i = 0; i < ancho; i++)
            {
                for (int j = 0; j < ancho; j++)
                {
                    ret[i * ancho + j] = mat[(ancho - 1 - i) * ancho + (ancho - 1 - j)];
                }
            }
            return ret;
        }
        else if (flipx)
        {
            // flipx reverses each row, mirroring left to right: with ancho 3, ret[0] takes mat[2].
            Color[] ret = new Color[mat.Length];
            for (int x = 0; x < ancho; x++)
            {
                for (int y = 0; y < ancho; y++)
                {
                    ret[x * ancho + y] = mat[x * ancho + (ancho - 1 - y)];
                }
            }
            return ret;
        }
        else if (flipy)
        {
            // flipy reverses the row order, mirroring top to bottom: with ancho 3, ret[0] takes
            // mat[6].
            Color[] ret = new Color[mat.Length];
            for (int x = 0; x < ancho; x++)
            {
                for (int y = 0; y < ancho; y++)
                {
                    ret[x * ancho + y] = mat[(ancho - 1 - x) * ancho + y];
                }
            }
            return ret;
        }
        // With no flip the same array is returned, not a copy.
        return mat;
    }

    /// <summary>
    /// Transposes the square, swapping row and column: with ancho 3, ret[1] takes mat[3].
    /// </summary>
    private Color[] FlipRotateMatrix(Color[] mat, int ancho)
    {

        Color[] ret = new Color[mat.Length];
        for (int x = 0; x < ancho; x++)
        {
            for (int y = 0; y < ancho; y++)
            {
                ret[x * ancho + y] = mat[y * ancho + x];
            }
        }
        return ret;
    }


    /// <summary>
    /// Works in place and clears every pixel with row + column &gt;= ancho - 1, the anti-diagonal
    /// and everything above it. With ancho 3, x = 0 clears row 2 (indices 6 to 8), x = 1 clears 4
    /// and 5 and x = 2 clears 2, leaving 0, 1 and 3.
    /// </summary>
    private void CropUpperTriangle(Color[] mat, int ancho)
    {
        Color delColor = new Color(0.0f, 0.0f, 0.0f, 0.0f);
        for (int x = 0; x < ancho; x++)
        {
            for (int y = 0; y < ancho; y++)
            {
                if (y >= x)
                {
                    mat[(ancho - 1 - x) * ancho + y] = delColor;
                }
            }
        }
    }
    /// <summary>
    /// The complement of CropUpperTriangle: clears row + column &lt; ancho - 1, so with ancho 3
    /// only indices 0, 1 and 3 become transparent.
    /// </summary>
    private void CropLowerTriangle(Color[] mat, int ancho)
    {
        Color delColor = new Color(0.0f, 0.0f, 0.0f, 0.0f);
        for (int x = 0; x < ancho; x++)
        {
            for (int y = 0; y < ancho; y++)
            {
                if (y < x)
                {
                    mat[(ancho - 1 - x) * ancho + y] = delColor;
                }
            }
        }
    }

    public void SetZoom()
    {

        GameObject zoomScroll = GameObject.Find("ZoomScroll");
        float zoomValue = zoomScroll.GetComponent<UIScrollBar>().value;
        // The zoom fraction has a floor of 0.1 so the capture square never shrinks to nothing.
        if (zoomValue <= 0.1f)
        {
            zoomValue = 0.1f;
        }
        captureAreaScale = zoomValue;
        // The quad's scale is the fraction times 8, so 0.5 gives a 4 by 4 quad, and it is
        // re-centred each time.
        float sc = zoomValue * 8;
        GameObject.Find("CaptureQuad").transform.localScale = new Vector3(sc, sc, 1f);
        GameObject.Find("CaptureQuad").transform.localPosition = new Vector3(0f, 0f, -0.9f);
    }

    private void BlitImage()
    {
    }

    public void SetTexture(GameObject go)
    {
        NGUITools.PlaySound(audioButton, 1f, 1f);
        // The slot is taken from the last digit of the clicked object's name; a name ending in no
        // digit from 1 to 4 leaves currentTexture unchanged.
        for (int i = 1; i < 5; i++)
        {
            if (go.name.EndsWith("" + i))
            {
                currentTexture = i;
            }
        }
        // Moves the selection marker to the clicked row's height while keeping its own x.
        GameObject.Find("SelectedTexture").transform.localPosition = new Vector3(GameObject.Find("SelectedTexture").transform.localPosition.x, go.transform.localPosition.y, 0);
    }

    /// <summary>
    /// Selects the clicked slot first, then cycles its mode Both, Lower, Upper, Both and shows the
    /// matching sprite on that button's LowerUpper/Box child.
    /// </summary>
    public void SetSimetric(GameObject go)
    {
        SetTexture(go);
        switch (captureMode[currentTexture])
        {
            case CaptureMode.Both:
                captureMode[currentTexture] = CaptureMode.Lower;
                go.transform.FindChild("LowerUpper").FindChild("Box").gameObject.GetComponent<UISprite>().spriteName = "box_capture_low";
                break;
            case CaptureMode.Lower:
                captureMode[currentTexture] = CaptureMode.Upper;
                go.transform.FindChild("LowerUpper").FindChild("Box").gameObject.GetComponent<UISprite>().spriteName = "box_capture_up";
                break;
            case CaptureMode.Upper:
                captureMode[currentTexture] = CaptureMode.Both;
                go.transform.FindChild("LowerUpper").FindChild("Box").gameObject.GetComponent<UISprite>().spriteName = "box_size1";
                break;
        }
    }
}

[System.Serializable]
public class TextureData
{
    public int width;
    public Color[] color;
}

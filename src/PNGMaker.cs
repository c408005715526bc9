/*
 * Pressing S records a short run of frames from the main camera and saves them as numbered PNG
 * files. MakeGif starts a screenshot about FrameRate times a second until the unscaled fixed time
 * counted by FixedUpdate reaches CaptureTimeSeconds. Each TakeSingleScreenshot renders the camera
 * into a ScreenshotWidth-wide texture, adds a copy to the shared list and restores the previous
 * targets; the list is then encoded and written.
 */
using System.Collections;
using System.IO;
using System.Collections.Generic;
using UnityEngine;


#pragma warning disable CS0618 // Type or member is obsolete

public class PNGMaker : MonoBehaviour
{
    public int ScreenshotWidth = 512;
    public int FrameRate = 24;
    public float CaptureTimeSeconds = 1f;
    public string ScreenshotDir = "PNGsForGIF";
    public string ScreenshotPrefix = "Capture_";
    int _index;

    float _deltaTime;
    List<Texture2D> _textures;


    static string GetFullPath(string aAssetPath)
    {
        // Parent of the data folder, so in the editor files land beside the Assets folder rather
        // than inside it.
        string folderPath = Path.GetDirectoryName(Application.dataPath);
        return Path.Combine(folderPath, aAssetPath);
    }

    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.S))
        {
            StartCoroutine(MakeGif());
        }
    }

    private void FixedUpdate()
    {
        _deltaTime += Time.fixedUnscaledDeltaTime;
    }

    IEnumerator TakeSingleScreenshot()
    {
        string basePath = GetFullPath(ScreenshotDir);
        if (!System.IO.Directory.Exists(basePath))
        {
            System.IO.Directory.CreateDirectory(basePath);
        }

        var width = ScreenshotWidth;
        // Height follows the camera aspect, e.g. 512 wide at 16:9 gives (int)(512 / 1.777…) = 288.
        var height = (int)(ScreenshotWidth / Camera.main.aspect);
        var renderTexture = new RenderTexture(width, height, 32, RenderTextureFormat.ARGB32);
        var prevCameraTexture = Camera.main.targetTexture;
        Camera.main.targetTexture = renderTexture;
        // The camera renders this frame into the texture, so pixels are read only after the frame
        // ends.
        yield return new WaitForEndOfFrame();

        var prevRenderTexture = RenderTexture.active;
        // ReadPixels copies from the active render texture, hence the swap.
        RenderTexture.active = renderTexture;
        var screenshotTexture = new Texture2D(width, height, TextureFormat.RGB24, false);
        var rec = new Rect(0f, 0f, width, height);
        screenshotTexture.ReadPixels(rec, 0, 0);
        screenshotTexture.Apply();
        _textures.Add(screenshotTexture);


        // Reset 
        Camera.main.targetTexture = prevCameraTexture;
        RenderTexture.active = prevRenderTexture;
        Destroy(renderTexture);
    }

    IEnumerator MakeGif()
    {
        _textures = new List<Texture2D>();
        _deltaTime = 0f;
        float time = 0f;
        while (time < CaptureTimeSeconds)
        {
            // Adds the fixed-step time counted since the last pass; the first pass adds 0.
            time += _deltaTime;
            _deltaTime = 0f;
            StartCoroutine(TakeSingleScreenshot());
            yield return new WaitForSeconds(1f / FrameRate);

            Debug.Log(time);
        }
        var basePath = GetFullPath(ScreenshotDir);
        foreach (var texture in _textures)
        {
            var bytes = ImageConversion.EncodeToPNG(texture);
            // With the defaults the first file is PNGsForGIF/Capture__0.png; _index is kept
            // between captures, so numbering continues.
            string filename = Path.Combine(basePath, ScreenshotPrefix) + "_" + _index + ".png";
            File.WriteAllBytes(filename, bytes);
            Destroy(texture);
            _index++;
        }
        Debug.Log("Gif Captured!");
    }
}

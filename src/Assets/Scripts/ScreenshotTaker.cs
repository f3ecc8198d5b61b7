/*
 * Saves a PNG of this camera's view when a key is pressed. The camera renders into an offscreen
 * texture of the configured size, the pixels are read back, and the file is written to the working
 * directory.
 */
using UnityEngine;
using System.IO;
using System;

namespace DiscoDave
{

    [RequireComponent(typeof(Camera))]
    public class ScreenshotTaker : MonoBehaviour
    {
        Camera _camera;
        [SerializeField]
        KeyCode _screenshotKey = KeyCode.S;
        [SerializeField]
        int _width = 1920;
        [SerializeField]
        int _height = 1080;
        void Awake()
        {
            _camera = GetComponent<Camera>();
        }

        void Update()
        {
            if (Input.GetKeyDown(_screenshotKey))
            {
                RenderTexture renderTexture = new RenderTexture(_width, _height, 24, RenderTextureFormat.ARGB32);
                // ReadPixels reads from RenderTexture.active, so the texture must be active before
                // the read.
                RenderTexture.active = renderTexture;
                _camera.targetTexture = renderTexture;
                _camera.Render();
                Texture2D image = new Texture2D(_width, _height, TextureFormat.ARGB32, false);
                image.ReadPixels(new Rect(0, 0, _width, _height), 0, 0);
                // Clearing the active texture and the camera target sends the camera back to
                // rendering to the screen before the temporary texture is destroyed.
                RenderTexture.active = null;
                _camera.targetTexture = null;
                Destroy(renderTexture);
                byte[] bytes = image.EncodeToPNG();
                Destroy(image);
                // The file name joins the product name with the current time as a file time, so
                // shots taken at different moments get different names.
                var filename = string.Format("{0}_{1}.png", Application.productName, DateTime.Now.ToFileTime().ToString());
                File.WriteAllBytes(filename, bytes);
            }
        }

    }

}

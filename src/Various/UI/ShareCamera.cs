/*
 * Produces a share image in a single synchronous call. CreateImage puts a copy of the character
 * prefab on the Share layer under a holder and writes the score into a text field. It renders this
 * camera into a temporary render texture and reads the pixels back into a texture. It then saves
 * that texture as a PNG at the given path and destroys the copy and the temporary textures.
 */
using System.IO;
using UnityEngine;
using UnityEngine.UI;

namespace DiscoDave
{
	[RequireComponent(typeof(Camera))]
	public class ShareCamera : MonoBehaviour {

        [SerializeField]
        private Text _text;

        [SerializeField]
        private Transform _characterHolder;

        [SerializeField]
        private int _imageWidth;

        [SerializeField]
        private int _imageHeight;
        
        public void CreateImage(GameObject characterPrefab, long score, string path) {
            var camera = GetComponent<Camera>();
            // Forces a square aspect for the render, whatever the configured image width and
            // height.
            camera.aspect = 1.0f;
            _text.text = score.ToString();

            // create copy of character
            Debug.Log("Creating Character Copy...");
            var characterCopy = Instantiate(characterPrefab);
            var shareLayer = LayerMask.NameToLayer("Share");
            characterCopy.layer = shareLayer;
            // Sets every descendant too, because changing a parent's layer does not change its
            // children.
            foreach (var child in characterCopy.GetComponentsInChildren<Transform>()) {
                child.gameObject.layer = shareLayer;
            }

            characterCopy.transform.SetParent(_characterHolder);
            characterCopy.transform.localPosition = Vector3.zero;
            characterCopy.transform.localRotation = Quaternion.identity;
            // The copy keeps the prefab's scale relative to the holder.
            characterCopy.transform.localScale = characterPrefab.transform.localScale;
            Character.ChangeColor(characterCopy, Character.CharacterColor.Default);

            // create rendertexture
            Debug.Log("Creating RT...");
            var rt = new RenderTexture(_imageWidth, _imageHeight, 24);
            camera.targetTexture = rt;
            camera.Render();
            // ReadPixels copies from the active render texture, so rt has to be active before the
            // read.
            RenderTexture.active = rt;
            // create texture from rendertexture
            Debug.Log("Creating Texture...");
            var image = new Texture2D(_imageWidth, _imageHeight, TextureFormat.RGB24, false);
            image.ReadPixels(new Rect(0, 0, _imageWidth, _imageHeight), 0, 0);
            // release resources for new rendering
            Debug.Log("Resetting stuff...");
            // Clears the active texture and the camera target before destroying rt, so neither is
            // left pointing at a destroyed texture.
            RenderTexture.active = null;
            camera.targetTexture = null;
            Destroy(rt);
            // save on disk
            var bytes = image.EncodeToPNG();
            // WriteAllBytes replaces any existing file at that path.
            File.WriteAllBytes(path, bytes);
            Destroy(image);

            // cleanup
            Debug.Log("Destroying Character Copy...");
            // Destroy is deferred to the end of the frame, so the copy exists until then.
            Destroy(characterCopy);
            Debug.Log("Destroyed Character Copy...");
        }
	}
}

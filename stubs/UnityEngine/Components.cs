// Stand-in for the Unity engine's components and assets: renderers, materials, textures, the camera device,
// cameras, 2D physics bodies and colliders, audio, lights. Nothing is drawn or played; what the game computes with is real.
using System;
using System.Collections.Generic;
using System.Linq;
using BigGustave;

namespace UnityEngine
{
	public enum TextureFormat { ARGB32, RGBA32, RGB24 }
	public enum CameraClearFlags { Skybox, SolidColor, Depth, Nothing }

	public class Material : Object
	{
		public Color color = Color.white;
		public Texture mainTexture;
		public Vector2 mainTextureScale = new Vector2(1, 1);

		public Material(string name) { this.name = name; }
		public Material(Material source) { name = source.name; color = source.color; mainTexture = source.mainTexture; mainTextureScale = source.mainTextureScale; }
	}

	public class Mesh : Object
	{
		public Vector3[] vertices = new Vector3[0];
		public Color[] colors = new Color[0];
	}

	public class MeshFilter : Component
	{
		public Mesh mesh;
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		public Material sharedMaterial;
		[NonSerialized] bool ownsMaterial;

		/// <summary>The first read gives the renderer its own copy, named "&lt;name&gt; (Instance)".</summary>
		public Material material
		{
			get
			{
				if (!ownsMaterial && sharedMaterial != null)
				{
					sharedMaterial = new Material(sharedMaterial) { name = sharedMaterial.name + " (Instance)" };
					ownsMaterial = true;
				}
				return sharedMaterial;
			}
			set { sharedMaterial = value; ownsMaterial = false; }
		}

		/// <summary>The world box of the object's mesh; a unit square without one.</summary>
		public Bounds bounds { get { return MeshBounds(gameObject); } }

		internal static Bounds MeshBounds(GameObject go)
		{
			MeshFilter filter = go.GetComponent<MeshFilter>();
			IEnumerable<Vector3> points = filter != null && filter.mesh != null && filter.mesh.vertices.Length > 0 ? filter.mesh.vertices
				: new[] { new Vector3(-0.5f, -0.5f, 0), new Vector3(0.5f, 0.5f, 0), new Vector3(-0.5f, 0.5f, 0), new Vector3(0.5f, -0.5f, 0) };
			return Bounds.FromPoints(points.Select(go.transform.TransformPoint));
		}

		public override string Describe() { return GetType().Name + (enabled ? "" : " (disabled)") + " material=" + (sharedMaterial != null ? sharedMaterial.name : "none"); }
	}

	public class MeshRenderer : Renderer { }

	public class Texture : Object
	{
		public virtual int width { get { return 0; } }
		public virtual int height { get { return 0; } }
	}

	public class Texture2D : Texture
	{
		int w, h;
		Color[] pixels;

		public Texture2D(int width, int height) { Resize(width, height); }
		/// <summary>
		/// The format and mipmap arguments are ignored here. Pixels are always kept as Color
		/// values.
		/// </summary>
		public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height) { }

		void Resize(int width, int height) { w = width; h = height; pixels = new Color[width * height]; }

		public override int width { get { return w; } }
		public override int height { get { return h; } }

		/// <summary>Rows from the bottom, as Unity keeps them.</summary>
		public Color GetPixel(int x, int y) { return pixels[y * w + x]; }
		public void SetPixel(int x, int y, Color c) { pixels[y * w + x] = c; }
		public void SetPixels(Color[] colors) { SetPixels(0, 0, w, h, colors); }

		public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors)
		{
			for (int j = 0; j < blockHeight; j++)
				Array.Copy(colors, j * blockWidth, pixels, (y + j) * w + x, blockWidth);
		}

		/// <summary>
		/// Does nothing here. Unity's Apply uploads the pixels to the graphics card, but this stub
		/// keeps only the array, so a GetPixel sees a SetPixel at once.
		/// </summary>
		public void Apply() { }

		static byte Byte(float f) { return (byte)Math.Round(Mathf.Clamp01(f) * 255); }

		public byte[] EncodeToPNG()
		{
			PngBuilder builder = PngBuilder.Create(w, h, true);
			for (int y = 0; y < h; y++)
			{
				for (int x = 0; x < w; x++)
				{
					Color c = GetPixel(x, y);
					builder.SetPixel(new Pixel(Byte(c.r), Byte(c.g), Byte(c.b), Byte(c.a), false), x, h - 1 - y);
				}
			}
			return builder.Save();
		}

		public bool LoadImage(byte[] data)
		{
			Png png = Png.Open(data);
			Resize(png.Width, png.Height);
			for (int y = 0; y < h; y++)
			{
				for (int x = 0; x < w; x++)
				{
					Pixel p = png.GetPixel(x, h - 1 - y);
					SetPixel(x, y, new Color(p.R / 255f, p.G / 255f, p.B / 255f, p.A / 255f));
				}
			}
			return true;
		}
	}

	public struct WebCamDevice
	{
		public string name;
		public bool isFrontFacing;
	}

	/// <summary>
	/// Device stand-in: two cameras; a frame is the picture that <see cref="source"/> holds (the player's --camera
	/// file), or else a picture whose pixels follow from their coordinates.
	/// </summary>
	public class WebCamTexture : Texture
	{
		public static Texture2D source;
		public string deviceName;
		public bool isPlaying;
		readonly int requestedWidth, requestedHeight;

		public static WebCamDevice[] devices
		{
			// Always the same two devices here, unlike Unity, which lists the cameras the machine
			// has.
			get { return new[] { new WebCamDevice { name = "Back camera" }, new WebCamDevice { name = "Front camera", isFrontFacing = true } }; }
		}

		public WebCamTexture(int width, int height) { requestedWidth = width; requestedHeight = height; name = "WebCamTexture"; }

		public override int width { get { return source != null ? source.width : requestedWidth; } }
		public override int height { get { return source != null ? source.height : requestedHeight; } }

		/// <summary>
		/// Only sets the flag: no camera is opened. GetPixels reads from source or PatternPixel
		/// whether or not the texture is playing.
		/// </summary>
		public void Play() { isPlaying = true; }
		public void Stop() { isPlaying = false; }

		public static Color PatternPixel(int x, int y) { return new Color((x % 256) / 255f, (y % 256) / 255f, ((x / 256 + y / 256) % 4) / 3f); }

		public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
		{
			if (x < 0 || y < 0 || x + blockWidth > width || y + blockHeight > height)
				throw new ArgumentException("GetPixels: the block is outside the texture");
			Color[] block = new Color[blockWidth * blockHeight];
			for (int j = 0; j < blockHeight; j++)
				for (int i = 0; i < blockWidth; i++)
					block[j * blockWidth + i] = source != null ? source.GetPixel(x + i, y + j) : PatternPixel(x + i, y + j);
			return block;
		}

		public override string ToString() { return name + " " + width + "x" + height + " " + deviceName; }
	}

	public class Camera : Behaviour
	{
		public bool orthographic = true;
		public float orthographicSize = 5f;
		public float fieldOfView = 60f;
		public CameraClearFlags clearFlags = CameraClearFlags.Skybox;

		/// <summary>The enabled camera tagged MainCamera.</summary>
		public static Camera main
		{
			get { return Engine.objects.Where(o => o.tag == "MainCamera" && o.activeInHierarchy).Select(o => o.GetComponent<Camera>()).FirstOrDefault(c => c != null && c.enabled); }
		}

		float HalfHeight(float depth) { return orthographic ? orthographicSize : depth * (float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2); }

		public Vector3 ScreenToWorldPoint(Vector3 p)
		{
			float unit = HalfHeight(p.z) / (Screen.height / 2f);
			Vector3 local = new Vector3((p.x - Screen.width / 2f) * unit, (p.y - Screen.height / 2f) * unit, p.z);
			return transform.position + transform.rotation * local;
		}

		public Vector3 WorldToScreenPoint(Vector3 p)
		{
			Vector3 local = Quaternion.Inverse(transform.rotation) * (p - transform.position);
			float unit = HalfHeight(local.z) / (Screen.height / 2f);
			if (unit == 0)
				unit = 1;
			return new Vector3(Screen.width / 2f + local.x / unit, Screen.height / 2f + local.y / unit, local.z);
		}

		public Vector3 ScreenToViewportPoint(Vector3 p) { return new Vector3(p.x / Screen.width, p.y / Screen.height, p.z); }

		public override string Describe() { return base.Describe() + (orthographic ? " orthographicSize=" + orthographicSize : " fieldOfView=" + fieldOfView); }
	}

	public class Skybox : Behaviour { public Material material; public override string Describe() { return "Skybox " + (material ? material.name : "none"); } }
	public class Light : Behaviour { public float intensity = 1f; public override string Describe() { return "Light intensity=" + intensity; } }

	public static class RenderSettings
	{
		public static bool fog;
		public static Color fogColor;
		public static float fogEndDistance = 300f;
	}

	public class Collider2D : Behaviour
	{
		public bool isTrigger;
		/// <summary>
		/// Taken from the object's mesh, or the unit square, here. Unity takes a collider's bounds
		/// from the collider's own shape and size.
		/// </summary>
		public Bounds bounds { get { return Renderer.MeshBounds(gameObject); } }

		internal Rigidbody2D attachedRigidbody
		{
			get
			{
				for (Transform t = transform; t != null; t = t.parent)
				{
					Rigidbody2D body = t.gameObject.rigidbody2D;
					if (body != null)
						return body;
				}
				return null;
			}
		}
	}

	public class PolygonCollider2D : Collider2D { }
	public class BoxCollider2D : Collider2D { }

	public class BoxCollider : Behaviour { public Vector3 size = Vector3.one; }

	public class Rigidbody2D : Component
	{
		public bool isKinematic;
		public float gravityScale = 1f;
		public float mass = 1f;
		public Vector2 velocity;

		/// <summary>Changes the velocity by force / mass over one physics step.</summary>
		public void AddForce(Vector2 force) { velocity = velocity + force * (Engine.PhysicsStep / mass); }

		public override string Describe() { return "Rigidbody2D" + (isKinematic ? " kinematic" : " velocity=" + velocity); }
	}

	public class Rigidbody : Component { public bool freezeRotation; }

	public class Collision2D
	{
		public GameObject gameObject;
		public Collider2D collider;
		public Vector2 relativeVelocity;
	}

	public class AudioClip : Object { public AudioClip(string name) { this.name = name; } }

	public class AudioSource : Behaviour
	{
		public bool isPlaying;
		public void Play() { isPlaying = true; }
		public void Pause() { isPlaying = false; }
		public void Stop() { isPlaying = false; }
		public override string Describe() { return "AudioSource " + (isPlaying ? "playing" : "stopped"); }
	}

	public class ParticleSystem : Component
	{
		public bool isPlaying;
		public void Play() { isPlaying = true; }
		public void Stop() { isPlaying = false; }
		public override string Describe() { return "ParticleSystem " + (isPlaying ? "playing" : "stopped"); }
	}

	public class TextAsset : Object
	{
		public string text;
	}
}

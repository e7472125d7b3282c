/*
 * Exercises the "Capture" scene with a fake 256 x 192 camera picture. The picture's red and green
 * encode each pixel's x and y, so a saved PNG pixel can be traced back to the exact picture pixel
 * it came from. StartWithPicture must run first in each test: it starts the scene, gives
 * WebCamTexture its source and runs two frames. The tests then drive CaptureLogic and
 * CameraController with Play.Run commands and read the textura PNG files from Play.Data.
 */
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>The capture screen, on a 256 x 192 picture whose red and green give each pixel's place.</summary>
public class CaptureTests
{
	static void StartWithPicture()
	{
		Texture2D picture = new Texture2D(256, 192);
		for (int y = 0; y < 192; y++)
			for (int x = 0; x < 256; x++)
				picture.SetPixel(x, y, new Color(x / 255f, y / 255f, 0.5f));
		Play.Start("Capture");
		// The source is set after the scene starts, and the two frames let the scene pick the feed
		// up.
		WebCamTexture.source = picture;
		Engine.Frames(2);
	}

	static Texture2D Saved(int slot, string half)
	{
		// The 2 x 2 size is a placeholder that LoadImage replaces with the file's own size.
		Texture2D png = new Texture2D(2, 2);
		png.LoadImage(File.ReadAllBytes(Path.Combine(Play.Data, "textura" + slot + half + ".png")));
		return png;
	}

	/// <summary>The picture's pixel that the saved pixel shows, or (-1, -1) where it is cleared.</summary>
	static Vector2 Source(Texture2D png, int x, int y)
	{
		Color c = png.GetPixel(x, y);
		// A clear pixel means the triangle cut removed it. Otherwise multiplying by 255 and
		// rounding recovers the coordinates, for example red 90/255 gives x 90.
		return c.a == 0 ? new Vector2(-1, -1) : new Vector2(Mathf.Round(c.r * 255), Mathf.Round(c.g * 255));
	}

	static string Sprite(int slot) { return Play.Get<UISprite>("Textura" + slot + "/LowerUpper/Box").spriteName; }

	[Fact]
	public void FeedOnPlayerWithItsAspectAndCamerasCycle()
	{
		StartWithPicture();
		Renderer player = Player.Find("Player").renderer;
		WebCamTexture feed = (WebCamTexture)player.material.mainTexture;
		Assert.True(feed.isPlaying);
		Assert.Equal("Back camera", feed.deviceName);
		// The x scale is the picture's aspect ratio, 256 / 192, about 1.333, times 0.8, the same
		// factor z uses.
		Assert.Equal(new Vector3(256f / 192 * 0.8f, 1, 0.8f), player.transform.localScale);
		Play.Run("call \"Main Camera\" CameraController SwitchCamera", "frames 1");
		Assert.Equal("Front camera", feed.deviceName);
		// The front camera mirrors the feed by flipping the sign of z, and switching again
		// restores it.
		Assert.Equal(-0.8f, player.transform.localScale.z);
		Play.Run("call \"Main Camera\" CameraController SwitchCamera", "frames 1");
		Assert.Equal(0.8f, player.transform.localScale.z);
	}

	[Fact]
	public void SlotsAndSymmetryModesCycle()
	{
		StartWithPicture();
		Play.Run("call CaptureLogic CaptureLogic SetTexture Textura3");
		Assert.Equal(Player.Find("Textura3").transform.localPosition.y, Player.Find("SelectedTexture").transform.localPosition.y);
		// Calling SetSimetric three times on slot 2 steps it through low, up and back to
		// box_size1, while slot 3, never touched, keeps box_size1.
		foreach (string sprite in new[] { "box_capture_low", "box_capture_up", "box_size1" })
		{
			Play.Run("call CaptureLogic CaptureLogic SetSimetric Textura2");
			Assert.Equal(sprite, Sprite(2));
		}
		Assert.Equal("box_size1", Sprite(3));
	}

	[Fact]
	public void TheSquareDragsAndZooms()
	{
		StartWithPicture();
		// Dragging the mouse by (76.8, -76.8) pixels moves the square to (1, -1). The position is
		// compared at two decimals to absorb float error.
		Play.Run("mouse 512 384", "send CaptureQuad OnMouseDown", "mouse 588.8 307.2", "send CaptureQuad OnMouseDrag");
		Vector3 p = Player.Find("CaptureQuad").transform.position;
		Assert.Equal(new Vector3(1, -1, -0.9f), new Vector3(Mathf.Round(p.x * 100) / 100, Mathf.Round(p.y * 100) / 100, p.z));
		Play.Run("call ZoomScroll UIScrollBar set_value 0.02");
		Assert.Equal(new Vector3(0.8f, 0.8f, 1), Player.Find("CaptureQuad").transform.localScale);
		Assert.Equal(0.1f, Play.Get<CaptureLogic>("CaptureLogic").captureAreaScale);
	}

	[Fact]
	public void CaptureCutsTheSquareIntoTrianglesPerMode()
	{
		StartWithPicture();
		// By the cycle above, slot 2 ends in the low mode and slot 3, set twice, in the up mode,
		// while slot 1 keeps box_size1.
		Play.Run("call CaptureLogic CaptureLogic SetSimetric Textura2", "call CaptureLogic CaptureLogic SetSimetric Textura3", "call CaptureLogic CaptureLogic SetSimetric Textura3");
		for (int slot = 1; slot <= 3; slot++)
			Play.Run("call CaptureLogic CaptureLogic SetTexture Textura" + slot, "call CaptureLogic CaptureLogic CapturePressed");
		// The square covers pixels 80..175 x 48..143; each file keeps the triangle below its anti-diagonal.
		Assert.Equal(new Vector2(90, 68), Source(Saved(1, "low"), 10, 20));
		// The up half reads mirrored: saved (10, 20) shows picture (175 - 10, 143 - 20) = (165,
		// 123), whereas the low half shows (80 + 10, 48 + 20) = (90, 68).
		Assert.Equal(new Vector2(165, 123), Source(Saved(1, "up"), 10, 20));
		Assert.Equal(new Vector2(-1, -1), Source(Saved(1, "low"), 90, 90));
		Assert.Equal(new Vector2(100, 58), Source(Saved(2, "up"), 10, 20));
		Assert.Equal(new Vector2(90, 68), Source(Saved(2, "low"), 10, 20));
		Assert.Equal(new Vector2(155, 133), Source(Saved(3, "low"), 10, 20));
		// 96 is the square's side, 176 - 80 pixels.
		Assert.Equal(96, Play.Get<UITexture>("Textura1/Tex_Up").mainTexture.width);
		Play.Run("mouse 512 384", "send CaptureQuad OnMouseDown", "mouse 1000 700", "send CaptureQuad OnMouseDrag");
		Play.Run("call CaptureLogic CaptureLogic SetTexture Textura4", "call CaptureLogic CaptureLogic CapturePressed");
		// After the second drag the saved bottom-left pixel comes from picture pixel (160, 96).
		Assert.Equal(new Vector2(160, 96), Source(Saved(4, "low"), 0, 0));
	}

	[Fact]
	public void SavedPicturesShowInTheSlotsOnEntry()
	{
		StartWithPicture();
		Play.Run("call CaptureLogic CaptureLogic CapturePressed", "load Capture", "frames 2");
		Assert.Equal(96, Play.Get<UITexture>("Textura1/Tex_Low").mainTexture.width);
		// A slot with no saved picture shows the texture named "default".
		Assert.Equal("default", Play.Get<UITexture>("Textura2/Tex_Low").mainTexture.name);
	}

	[Fact]
	public void BinaryTexturesRoundTripAndAMissingFileIsNull()
	{
		StartWithPicture();
		CaptureLogic logic = Play.Get<CaptureLogic>("CaptureLogic");
		logic.SaveBin(new[] { Color.red, new Color(0.1f, 0.2f, 0.3f, 0.4f) }, 2, "pic.dat");
		TextureData data = logic.LoadBin("pic.dat");
		Assert.Equal(2, data.width);
		Assert.Equal(new[] { Color.red, new Color(0.1f, 0.2f, 0.3f, 0.4f) }, data.color);
		// A file that does not exist gives null rather than an exception.
		Assert.Null(logic.LoadBin("missing.dat"));
	}

	[Fact]
	public void GoBackStopsTheCameraAndLoadsTheMenu()
	{
		StartWithPicture();
		WebCamTexture feed = (WebCamTexture)Player.Find("Player").renderer.material.mainTexture;
		Play.Run("call CaptureLogic CaptureLogic GoBack", "frames 1");
		Assert.False(feed.isPlaying);
		Assert.Equal("Menu", Application.loadedLevelName);
		// The scene is reloaded and UnloadAllAssetsAndStart is called directly; it too must end in
		// the Menu scene.
		Play.Run("load Capture", "frames 1", "call CaptureLogic CaptureLogic UnloadAllAssetsAndStart", "frames 1");
		Assert.Equal("Menu", Application.loadedLevelName);
	}
}

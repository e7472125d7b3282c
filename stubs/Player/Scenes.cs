// The stand-in player's scenes: a builder for each scene makes the objects the scripts find, the prefabs they
// instantiate and the serialized fields the editor would set, with blank placeholders for materials, textures and sounds.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class Scenes
{
	public static void Register()
	{
		// Menu builds nothing, so loading it gives an empty scene with no objects or scripts.
		Engine.scenes["Menu"] = () => { };
		Engine.scenes["MenuGames"] = MenuGames;
		Engine.scenes["Credits"] = Credits;
		Engine.scenes["Editor"] = Editor;
		Engine.scenes["Capture"] = Capture;
		Engine.scenes["AngryQBox"] = AngryQBox;
		Engine.scenes["PuzzleQBoxScene"] = Puzzle;
	}

	static readonly string[] boxMaterials = { "basic_blue", "basic_pink", "basic_red", "basic_yellow", "tex_1", "tex_2", "tex_3", "tex_4", "tex_5", "tex_6", "tes_7" };
	static readonly string[] capturedLow = { "empty1low", "empty2low", "empty3low", "empty4low" };
	static readonly string[] capturedUp = { "empty1up", "empty2up", "empty3up", "empty4up" };

	static GameObject Obj(string name, GameObject parent = null, float x = 0, float y = 0, float z = 0)
	{
		GameObject go = new GameObject(name);
		if (parent != null)
			go.transform.SetParent(parent.transform, false);
		go.transform.localPosition = new Vector3(x, y, z);
		return go;
	}

	/// <summary>NGUI's root: widgets are laid out in pixels, 2 / Screen.height world units each.</summary>
	static GameObject UIRoot()
	{
		GameObject root = Obj("UI Root");
		// No UIRoot component is added: the scale is fixed from Screen.height when the scene is
		// built, whereas NGUI's UIRoot recomputes it whenever the screen height changes.
		root.transform.localScale = Vector3.one * (2f / Screen.height);
		return root;
	}

	static T Add<T>(GameObject go) where T : Component { return go.AddComponent<T>(); }

	/// <summary>
	/// Every texture is a blank 2 by 2 image that carries only the asset's name. Scripts that
	/// compare names or swap textures still work, but anything that takes its size or pixels from
	/// the art sees 2 by 2.
	/// </summary>
	static Texture2D Tex(string name) { return new Texture2D(2, 2) { name = name }; }

	static Material Mat(string name) { return new Material(name) { mainTexture = Tex(name) }; }

	static Material[] Mats(IEnumerable<string> names) { return names.Select(Mat).ToArray(); }

	/// <summary>Gives each public AudioClip field a placeholder named after it.</summary>
	static T Clips<T>(T script) where T : Component
	{
		// Type.GetFields() returns public fields only, so an AudioClip field kept private with
		// SerializeField stays null here, though the editor would fill it.
		foreach (var f in script.GetType().GetFields().Where(f => f.FieldType == typeof(AudioClip)))
			f.SetValue(script, new AudioClip(f.Name));
		return script;
	}

	static MeshRenderer Renderer(GameObject go, Material material = null, params Vector3[] mesh)
	{
		MeshRenderer r = Add<MeshRenderer>(go);
		r.sharedMaterial = material;
		if (mesh.Length > 0)
			Add<MeshFilter>(go).mesh = new Mesh { vertices = mesh };
		return r;
	}

	static T Widget<T>(string name, GameObject parent, float x = 0, float y = 0, int width = 100, int height = 100) where T : UIWidget
	{
		T w = Add<T>(Obj(name, parent, x, y));
		w.width = width;
		w.heightField = height;
		return w;
	}

	static UILabel Label(string name, GameObject parent, string text = "", float x = 0, float y = 0)
	{
		UILabel l = Widget<UILabel>(name, parent, x, y);
		l.text = text;
		return l;
	}

	/// <summary>A button sprite, with a "Sprite" child showing the given sprite name.</summary>
	static GameObject Button(string name, GameObject parent, string sprite = null, float x = 0, float y = 0)
	{
		GameObject go = Widget<UISprite>(name, parent, x, y, 60, 60).gameObject;
		Add<UIButton>(go);
		Add<BoxCollider>(go);
		if (sprite != null)
			Widget<UISprite>("Sprite", go, 0, 0, 50, 50).spriteName = sprite;
		return go;
	}

	static GameObject Camera(string name, bool main, float x = 0, float y = 0, float z = -10, GameObject parent = null)
	{
		GameObject go = Obj(name, parent, x, y, z);
		Add<Camera>(go);
		if (main)
			go.tag = "MainCamera";
		return go;
	}

	static readonly Vector3[] lowTriangle = { new Vector3(0, 0, 0), new Vector3(0, -1, 0), new Vector3(-1, -1, 0) };
	static readonly Vector3[] highTriangle = { new Vector3(0, 0, 0), new Vector3(-1, -1, 0), new Vector3(-1, 0, 0) };

	/// <summary>
	/// The qBox prefab: a unit square about its origin, whose two halves turn on hinges at its top right corner;
	/// Hinge1/Triangle1 is the low half, Hinge2/Triangle2 the high half.
	/// </summary>
	static GameObject QBox<TBox>(Type triangleScript, Type moveScript, bool editor) where TBox : Component
	{
		GameObject box = Obj("qBox");
		box.tag = "MainBox";
		Add<TBox>(box);
		GameObject[] hinges = new GameObject[3];
		for (int i = 1; i <= 2; i++)
		{
			Vector3[] mesh = i == 1 ? lowTriangle : highTriangle;
			hinges[i] = Obj("Hinge" + i, box, 0.5f, 0.5f, 0);
			Add<Hinge>(hinges[i]);
			GameObject triangle = Obj("Triangle" + i, hinges[i]);
			Renderer(triangle, null, mesh);
			Add<PolygonCollider2D>(triangle).isTrigger = true;
			Add<Rigidbody2D>(triangle).isKinematic = true;
			if (triangleScript != null)
				triangleScript.GetField("parent").SetValue(triangle.AddComponent(triangleScript), box);
			Renderer(Obj(i == 1 ? "Cube_Low" : "Cube_High", triangle, 0, 0, 1.01f));
			if (editor)
			{
				Renderer(Obj("TriangleBack", triangle, 0, 0, 2.02f));
				Renderer(Obj("Selection", triangle), null, mesh);
			}
			if (moveScript != null)
			{
				GameObject move = Obj("Move" + i + "Collider", triangle);
				Add<MeshFilter>(move).mesh = new Mesh { vertices = mesh };
				Add<PolygonCollider2D>(move);
				move.AddComponent(moveScript);
			}
		}
		if (editor)
		{
			foreach (string side in new[] { "RotLeftGizmo", "RotRightGizmo" })
			{
				GameObject gizmo = Obj(side, box, side == "RotLeftGizmo" ? -0.3f : 0.3f, 0, -0.5f);
				gizmo.transform.localScale = new Vector3(0.3f, 0.3f, 1);
				Renderer(gizmo);
				Add<BoxCollider2D>(gizmo);
				GizmoTapRotate rotate = Add<GizmoTapRotate>(gizmo);
				rotate.rotatesLeft = side == "RotLeftGizmo";
				rotate.parentHinge = hinges[rotate.rotatesLeft ? 1 : 2];
				rotate.uncleHinge = hinges[rotate.rotatesLeft ? 2 : 1];
				rotate.parentObject = box;
			}
		}
		return Engine.MakeAsset(box);
	}

	/// <summary>The small box drawn in level previews, 16 pixels a unit.</summary>
	static GameObject SmoBox()
	{
		GameObject box = Obj("SmoBox");
		foreach (string hinge in new[] { "Hinge1", "Hinge2" })
			Widget<UISprite>("Triangle", Obj(hinge, box, 16, 0), -8, -8, 16, 16).spriteName = hinge == "Hinge1" ? "triangle_low" : "triangle_up";
		return box;
	}

	static GameObject ItemLevel()
	{
		GameObject item = Widget<UISprite>("ItemLevel", null, 0, 0, 180, 180).gameObject;
		Add<ItemLevelLogic>(item);
		Add<BoxCollider>(item);
		GameObject gold = Obj("GoldZone", item, 0, -60);
		Add<UIPanel>(gold);
		for (int i = 1; i <= 3; i++)
			Widget<UISprite>("Gold", Widget<UISprite>("GoldBox" + i, gold, (i - 2) * 40, 0, 30, 30).gameObject, 0, 0, 30, 30).spriteName = "gold";
		Label("LevelNumber", item, "", 0, 70);
		Label("LevelName", item, "", 0, 50);
		return Engine.MakeAsset(item);
	}

	/// <summary>The level list, the preview panel, the win panel, the play button and the lives.</summary>
	static void LevelSelection(string gridName, GameObject uiRoot, GameObject livesParent)
	{
		GameObject scroll = Obj("Scroll View", Obj("LevelPanel", Obj("Panel", uiRoot)));
		Add<UIScrollView>(scroll);
		GameObject grid = Obj(gridName, scroll);
		Add<UIGrid>(grid);
		Add<UICenterOnChild>(grid);
		Add<SmoBoxPanel>(Obj("SmoBoxPanel", uiRoot)).smoBoxInst = Engine.MakeAsset(SmoBox());
		Label("Label", Obj("WinPanel", uiRoot, 0, 100));
		Button("PlayButton", uiRoot, "play", 0, -300);
		for (int i = 1; i <= 3; i++)
			Widget<UISprite>("Gold", Button("Live" + i, livesParent, "live", 300 + i * 40, 340), 0, 0, 30, 30).spriteName = "gold";
		Add<AudioSource>(Obj("Music"));
	}

	static void MenuGames()
	{
		Add<MenuGamesLogic>(Obj("MenuGamesLogic"));
		GameObject panel = Obj("Panel", UIRoot());
		Button("AngryQBoxButton", panel, "cannon", -200);
		Button("PuzzleQBoxButton", panel, "puzzle", 200);
		Button("BackButton", panel, "back", 0, -300);
	}

	static void Credits()
	{
		Camera("Main Camera", true);
		GameObject label = Widget<UILabel>("Line", null, 0, 0, 800, 30).gameObject;
		Add<Credits>(Obj("Credits", UIRoot())).labelSource = Engine.MakeAsset(label);
	}

	static void Capture()
	{
		Add<CameraController>(Camera("Main Camera", true));
		GameObject player = Obj("Player", null, 0, 0, 0);
		player.transform.localEulerAngles = new Vector3(-90, 0, 0);
		Renderer(player, new Material("videoMat"), new Vector3(-5, 0, -5), new Vector3(5, 0, 5), new Vector3(-5, 0, 5), new Vector3(5, 0, -5));
		CaptureLogic logic = Clips(Add<CaptureLogic>(Obj("CaptureLogic")));
		logic.defaultTexture = Tex("default");
		GameObject quad = Obj("CaptureQuad", null, 0, 0, -0.9f);
		quad.transform.localScale = new Vector3(4, 4, 1);
		Renderer(quad, new Material("captureSquare"));
		Add<BoxCollider2D>(quad);
		Add<CaptureQuadDrag>(quad).captureLogic = logic;
		GameObject ui = UIRoot();
		UIScrollBar zoom = Add<UIScrollBar>(Obj("ZoomScroll", ui, 0, -340));
		zoom.valueField = 0.5f;
		zoom.onChange.Add(new EventDelegate(logic.SetZoom));
		for (int i = 1; i <= 4; i++)
		{
			GameObject slot = Button("Textura" + i, ui, null, 420, 250 - (i - 1) * 150);
			Widget<UITexture>("Tex_Low", slot, 0, 0, 100, 100);
			Widget<UITexture>("Tex_Up", slot, 0, 0, 100, 100);
			Widget<UISprite>("Box", Obj("LowerUpper", slot, -80, 0), 0, 0, 40, 40).spriteName = "box_size1";
		}
		Widget<UISprite>("SelectedTexture", ui, 420, 250, 120, 120).spriteName = "selected";
		Button("CaptureButton", ui, "capture", 0, -280);
		Button("SwitchCameraButton", ui, "switch", -420, -280);
		Button("BackButton", ui, "back", -420, 300);
	}

	static void Editor()
	{
		GameEditorLogic logic = Clips(Add<GameEditorLogic>(Obj("GameLogic")));
		logic.materials = Mats(boxMaterials.Concat(capturedLow));
		logic.capturedMaterialsUp = Mats(capturedUp);
		logic.cubeMaps = Mats(new[] { "matCubeOut", "matCubeBlack", "matCubeHeroes", "matCubeWhite", "matCubeNiagara" });
		logic.floorMaterials = Mats(new[] { "floor_1", "floor_2", "floor_3" });
		logic.gridTextures = new Texture[] { Tex("grid_1"), Tex("grid_2"), Tex("grid_3") };
		logic.defaultTexture = Tex("default");
		logic.whiteMaterial = Mat("white");
		logic.noMaterial = Mat("none");
		logic.qboxInst = QBox<MainBox>(typeof(BoxTriangle), typeof(GizmoMoveController), true);

		GameObject main = Camera("Main Camera", true, 0, 0, -10, Obj("CameraSpin"));
		Add<Skybox>(main).material = logic.cubeMaps[2];
		Camera("Camera", false);
		Add<Camera3DController>(Obj("Camera3DDrag"));
		GameObject playArea = Obj("PlayArea", null, 0, 0, 1);
		playArea.transform.localScale = new Vector3(12, 9, 1);
		Renderer(playArea, new Material("grid") { mainTexture = logic.gridTextures[0] });
		Add<BoxCollider2D>(playArea);
		Add<PlayArea>(playArea);
		GameObject background = Obj("Background", null, 0, 0, 5);
		background.transform.localScale = new Vector3(60, 60, 1);
		Renderer(background, Mat("background"));
		Renderer(Obj("suelo", null, 0, -5, 0.88f), logic.whiteMaterial);
		GameObject parquet = Obj("Parquet", null, 0, -4.5f, 0);
		parquet.transform.localScale = new Vector3(40, 40, 1);
		parquet.transform.localEulerAngles = new Vector3(90, 0, 0);
		Renderer(parquet, logic.floorMaterials[0]);
		Obj("3DMask", null, 0, 18, -7);
		GameObject spot = Obj("Spotlight", null, 0, 8, -8);
		Add<Light>(spot).intensity = 0f;
		Add<SmoothLookAt>(spot).target = parquet;
		Add<ParticleSystem>(Obj("CubeLostParticles"));
		Add<AudioSource>(Obj("Music")).Play();
		Add<UILogic>(Obj("UILogic"));
		foreach (string mask in new[] { "UIMainMask", "UIZoomMask", "UIInfoMask" })
			Obj(mask);

		GameObject ui = UIRoot();
		GameObject uiMain = Widget<UISprite>("UIMain", ui, -440, 0, 140, 760).gameObject;
		for (int i = 0; i < 4; i++)
			Button("AddBoxButton" + i, uiMain, "box_size" + i, 0, 300 - i * 70);
		Button("SelectionButton", uiMain, "move", 0, 20);
		Button("PhysicsButton", uiMain, "gravity", 0, -50);
		Button("3DButton", uiMain, "3Dtxt", 0, -120);
		string[] buttons = { "UndoButton", "DeleteAllButton", "CubeMapButton", "ShowStorageButton", "ShowInfoButton", "MusicButton", "FXButton" };
		for (int i = 0; i < buttons.Length; i++)
			Button(buttons[i], uiMain, buttons[i], 0, -190 - 50 * i);
		Button("ShowButton", ui, "show", -480, 340);
		GameObject zoomPanel = Widget<UISprite>("UIZoom", ui, 0, -340, 400, 60).gameObject;
		UIScrollBar zoom = Add<UIScrollBar>(Obj("ZoomScroll", zoomPanel));
		zoom.valueField = 5f / 9f;
		zoom.onChange.Add(new EventDelegate(logic.SetZoom));

		GameObject storage = Widget<UISprite>("UIStorage", ui, 700, 0, 300, 760).gameObject;
		Label("FileName", storage, "", 0, 340);
		GameObject files = Obj("Scroll View", storage);
		Add<UIScrollView>(files);
		GameObject gridFiles = Obj("GridMLP", files);
		Add<UIGrid>(gridFiles).cellWidth = 300;
		Add<UICenterOnChild>(gridFiles);
		FileRow(Obj("ItemFile", storage, 0, -400));
		logic.itemFileInst = Engine.MakeAsset(FileRow(Obj("ItemFile")));

		GameObject info = Widget<UISprite>("UIInfo", ui, 650, 0, 300, 760).gameObject;
		Add<UIGrid>(Obj("GridSP", info, 0, 200)).cellWidth = 0;
		GameObject stats = Obj("ItemQBox", info, 0, -400);
		Add<ItemQboxStats>(stats);
		Label("qBoxTypeText", stats);
		Label("Count", stats, "0", 100);
		Add<UIGrid>(Obj("Grid", Obj("Scroll View", info, 0, -200))).cellWidth = 100;
		UITexture itemTexture = Widget<UITexture>("ItemTexture", info, 0, -500, 90, 90);
		ItemTextureLogic itemLogic = Clips(Add<ItemTextureLogic>(itemTexture.gameObject));
		itemLogic.materialDown = itemLogic.materialUp = logic.materials[0];
		Add<BoxCollider>(itemTexture.gameObject);
		Widget<UITexture>("ItemTexturein", itemTexture.gameObject, 0, 0, 90, 90);
		Widget<UISprite>("QBoxWatermark", ui, 380, -340, 200, 60).spriteName = "watermark";

		GameObject dialog = Obj("ModalDialog");
		Add<UIModalDialogLogic>(dialog);
		Label("Label", dialog);
		Button("ConfirmButton", dialog, "ok", -100, -100);
		Button("DenyButton", dialog, "cancel", 100, -100);
		logic.ModalDialog = Engine.MakeAsset(dialog);

		GameObject help = Obj("UIHelp", ui);
		foreach (string name in new[] { "sp_11", "sp_21", "sp_22", "sp_23", "sp_24", "sp_25", "sp_26", "sp_31", "sp_32", "sp_33" })
			Widget<UISprite>(name, help).spriteName = name;
		foreach (string name in new[] { "lb_1", "lb_21", "lb_22", "lb_23", "lb_24", "lb_31", "lb_32", "lb_33" })
			Label(name, help, name);
	}

	static GameObject FileRow(GameObject row)
	{
		Widget<UISprite>("Background", row, 0, 0, 280, 40);
		Add<ItemFileLogic>(row);
		Add<BoxCollider>(row);
		Label("Filename", row);
		Add<ItemFileDeleteLogic>(Button("DeleteButton", row, "delete", 120));
		return row;
	}

	static void AngryQBox()
	{
		AngryQBoxLogic logic = Clips(Add<AngryQBoxLogic>(Obj("GameLogic")));
		logic.materials = Mats(boxMaterials.Concat(new[] { "black" }));
		logic.qboxInst = QBox<MainBoxDummy>(typeof(BoxTriangleDummy), null, false);
		logic.itemLevelInst = ItemLevel();
		GameObject particles = Obj("ParticleQbox");
		Add<ParticleSystem>(particles);
		Add<ParticleQbox>(particles);
		logic.particlesInst = Engine.MakeAsset(particles);
		GameObject main = Camera("Main Camera", true, 0, 8.35f, -67.1f);
		main.camera.orthographic = false;
		Add<TweenPosition>(main).enabled = false;
		Add<CameraViewDrag>(main);
		GameObject cannon = Obj("Cannon", null, -2, -6.5f, 0);
		cannon.transform.localEulerAngles = new Vector3(0, 0, 5);
		Obj("CannonPunta", cannon, 2, 0, 0);
		GameObject ui = UIRoot();
		LevelSelection("Grid", ui, ui);
	}

	static void Puzzle()
	{
		GamePuzzleLogic logic = Clips(Add<GamePuzzleLogic>(Obj("GamePuzzleLogic")));
		logic.materials = Mats(boxMaterials.Concat(capturedLow));
		logic.capturedMaterialsUp = Mats(capturedUp);
		logic.defaultTexture = Tex("default");
		logic.qboxInst = QBox<MainPuzzleBox>(null, typeof(GizmoMovePuzzleController), false);
		PuzzleQBoxLogic puzzle = Clips(Add<PuzzleQBoxLogic>(Obj("PuzzleQBoxLogic")));
		puzzle.itemLevelInst = ItemLevel();
		Camera("Main Camera", true);
		GameObject playArea = Obj("PlayArea", null, -1, 0, 1);
		Renderer(playArea, new Material("grid") { mainTexture = Tex("grid") });
		Add<BoxCollider2D>(playArea);
		Add<PlayPuzzleArea>(playArea);
		Add<ParticleSystem>(Obj("CubeLostParticles"));
		Add<Light>(Obj("Spotlight"));
		Add<UIPuzzleLogic>(Obj("UILogic"));
		GameObject ui = UIRoot();
		GameObject uiMain = Widget<UISprite>("UIMain", ui, 400, 0, 200, 760).gameObject;
		LevelSelection("GridLevel", ui, uiMain);
		Add<UIGrid>(Obj("Grid", Obj("Scroll View", uiMain, 0, 200))).cellWidth = 100;
		GameObject item = Widget<UITexture>("ItemTexture", uiMain, 0, -500, 90, 90).gameObject;
		Clips(Add<ItemTexturePuzzleLogic>(item));
		Add<BoxCollider>(item);
		SmoBox().transform.SetParent(item.transform, false);
		Label("Count", uiMain, "0", 0, -300);
		Add<SmoBoxPanel>(Obj("SmoBoxObjective", uiMain, 0, -150)).smoBoxInst = Engine.MakeAsset(SmoBox());
		Button("ShowButton", ui, "show", -480, 340);
		Widget<UISprite>("Help", Obj("UIHelp", ui), 0, 0, 800, 600).spriteName = "help";
	}
}

/*
 * Drives the editor scene through the same pointer, message and method-call commands the player
 * issues, then checks boxes, cameras, panels and saved files. Each test begins with Play.Start,
 * which gives it a fresh data folder and cleared statics. The helpers at the top turn a size, a
 * box index or a row label into command lines or scene lookups. Most tests place boxes with Place,
 * select them with Tap, and trigger editor actions with Call, which runs one frame after each
 * call.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The editor, driven through the player's commands. 76.8 screen pixels are a unit.</summary>
public class EditorTests
{
	/// <summary>
	/// Index i follows Play.Boxes, so Box(1) is the second box placed, and it throws when fewer
	/// boxes exist.
	/// </summary>
	static MainBox Box(int i = 0) { return Play.Boxes()[i].GetComponent<MainBox>(); }
	/// <summary>
	/// Reads the counter label under the size-th child of GridSP, so a size maps straight to a
	/// child index.
	/// </summary>
	static string Count(int size) { return Player.Find("GridSP").transform.GetChild(size).FindChild("Count").GetComponent<UILabel>().text; }
	/// <summary>
	/// Every editor action goes through the GameEditorLogic component on GameLogic, with one frame
	/// after it so the effects of the call are visible.
	/// </summary>
	static void Call(string method, string args = "") { Play.Run("call GameLogic GameEditorLogic " + method + " " + args, "frames 1"); }

	/// <summary>Presses a size button, moves the pointer there and releases it.</summary>
	static void Place(int size, float x, float y)
	{
		// The path is quoted because "UI Root" contains a space.
		string button = "\"UI Root/UIMain/AddBoxButton" + size + "\"";
		// The pointer is moved and held before the press so the button reads a drag position. The
		// release then drops the box there, with two frames after each step.
		Play.Run("mouse " + x + " " + y, "down", "send " + button + " OnPress true", "frames 2", "send " + button + " OnPress false", "up", "frames 2");
	}

	static void Tap(int box)
	{
		// Only the first move collider of the box is sent messages, and that is enough to select
		// or unselect the whole box.
		string move = "qBox(Clone)#" + box + "/Hinge1/Triangle1/Move1Collider";
		Play.Run("send " + move + " OnMouseDown", "frames 2", "send " + move + " OnMouseUp", "frames 1");
	}

	/// <summary>
	/// Compares positions with a 0.01 tolerance on the distance, because drag and easing results
	/// are not exact floats.
	/// </summary>
	static void Near(Vector3 expected, Vector3 actual) { Assert.True((expected - actual).magnitude < 0.01f, expected + " != " + actual); }

	static void Open(string row)
	{
		// A release of the row (OnPress false), not the press, opens the model, followed by one
		// frame.
		Engine.Send(Row(row), "OnPress", false);
		Engine.Frame();
	}

	/// <summary>
	/// Gizmo visibility is read from the left-rotation gizmo's renderer alone.
	/// </summary>
	static bool GizmosShown(int box) { return Play.Boxes()[box].transform.FindChild("RotLeftGizmo").GetComponent<MeshRenderer>().enabled; }

	[Fact]
	public void PlaceABoxSnappedAndCounted()
	{
		Play.Start("Editor");
		Place(2, 666, 461);
		// A size-2 box ends at z -0.2. Depth is one tenth per size step, and ResizeTheSelected
		// checks -0.1 for size 1.
		Assert.Equal(new Vector3(1.5f, 1.5f, -0.2f), Play.Boxes()[0].transform.position);
		Assert.Equal("1", Count(2));
		// The floor sits under the box: 1.5 - 0.995 - 0.5 = 0.005.
		Assert.Equal(1.5f - 1.99f / 2 - 0.5f, Player.Find("suelo").transform.position.y, 3);
		// A drop at x 1020 is refused, so the box count stays at one and the size-0 counter reads
		// "0".
		Place(0, 1020, 400);
		Assert.Single(Play.Boxes());
		Assert.Equal("0", Count(0));
	}

	[Fact]
	public void TapTogglesGizmosAndThePlayAreaUnselects()
	{
		Play.Start("Editor");
		Place(0, 666, 461);
		// A freshly placed box starts with its gizmos shown. The first tap hides them and the
		// second shows them again along with the selected flag.
		Assert.True(GizmosShown(0));
		Tap(0);
		Assert.False(GizmosShown(0));
		Tap(0);
		Assert.True(GizmosShown(0) && Box().selected);
		Play.Run("send PlayArea OnMouseDown", "frames 1");
		Assert.False(GizmosShown(0) || Box().selected);
	}

	[Fact]
	public void DragMovesSnappedAndSelectionMovesTogether()
	{
		Play.Start("Editor");
		Place(0, 666, 461);
		Place(0, 512, 461);
		// Toggling selection mode on, tapping both boxes and toggling it off leaves both selected,
		// so dragging one moves both.
		Call("switchSelectionMode");
		Tap(0);
		Tap(1);
		Call("switchSelectionMode");
		string move = "qBox(Clone)#0/Hinge1/Triangle1/Move1Collider";
		// The pointer moves 84 px to the right, about 1.09 units, and the 20 frames before it let
		// the placement settle.
		Play.Run("mouse 666 461", "send " + move + " OnMouseDown", "frames 20", "mouse 750 461", "send " + move + " OnMouseDrag", "frames 1", "send " + move + " OnMouseUp", "frames 1");
		Near(new Vector3(2.6f, 1.5f, 0), Play.Boxes()[0].transform.position);
		// Both boxes move by the same amount and stay 2 units apart, at 2.6 and 0.6.
		Near(new Vector3(0.6f, 1.5f, 0), Play.Boxes()[1].transform.position);
	}

	[Fact]
	public void RotateHandleRefusesFoldsAndEasesTo45()
	{
		Play.Start("Editor");
		Place(0, 666, 461);
		Transform hinge2 = Play.Boxes()[0].transform.FindChild("Hinge2");
		string gizmo = "qBox(Clone)/RotRightGizmo";
		// Dragging right of the handle would fold hinge 2, so its angle stays at 0.
		Play.Run("frames 30", "send " + gizmo + " OnMouseDown", "mouse 800 461", "send " + gizmo + " OnMouseDrag");
		Assert.Equal(0f, hinge2.localEulerAngles.z, 2);
		// Dragging left and releasing lets the hinge ease over 30 frames to 270, a multiple of 45.
		Play.Run("mouse 580 461", "send " + gizmo + " OnMouseDrag", "send " + gizmo + " OnMouseUp", "frames 30");
		Assert.Equal(270f, hinge2.localEulerAngles.z, 2);
		Play.Run("call qBox(Clone) MainBox NextRotation true", "frames 30");
		Assert.Equal(0f, hinge2.localEulerAngles.z, 2);
		// NextRotation(true) returns hinge 2 to 0 and turns hinge 1 to 90.
		Assert.Equal(90f, Play.Boxes()[0].transform.FindChild("Hinge1").localEulerAngles.z, 2);
	}

	[Fact]
	public void TextureTapRetexturesAndHoldPlaces()
	{
		Play.Start("Editor");
		Place(0, 666, 461);
		// A quick press and release of a texture item retextures the selected box.
		Play.Run("send ItemTexture(Clone)#4 OnPress true", "send ItemTexture(Clone)#4 OnPress false", "frames 1");
		Assert.Equal("tex_1", Box().GetSerializableData().material);
		// Holding a texture item for 15 frames with the pointer down places a new box with that
		// texture instead of retexturing.
		Play.Run("mouse 300 300", "down", "send ItemTexture(Clone)#2 OnPress true", "frames 15", "up", "frames 1", "send ItemTexture(Clone)#2 OnPress false");
		Assert.Equal(2, Play.Boxes().Length);
		Assert.Equal("basic_red", Box(1).GetSerializableData().material);
		// StartsWith allows for a suffix on the material name of the live renderer.
		Assert.StartsWith("basic_red", Play.Boxes()[1].transform.FindChild("Hinge1").FindChild("Triangle1").renderer.sharedMaterial.name);
	}

	[Fact]
	public void ResizeTheSelected()
	{
		Play.Start("Editor");
		Place(0, 666, 461);
		// AddSize and SubstractSize act on the freshly placed selected box. Two subtractions from
		// size 1 stop at size 0.
		Call("AddSize");
		Assert.Equal(1, Box().GetSize());
		Assert.Equal(-0.1f, Play.Boxes()[0].transform.position.z, 3);
		Call("SubstractSize");
		Call("SubstractSize");
		Assert.Equal(0, Box().GetSize());
		Call("switchSelectionMode");
		Tap(0);
		// Size 3 gives a local x scale of 2, while size 0 gives 0.99 (see
		// BoxSizesWrapToZeroAndSetTheDepth).
		Call("AddBoxSize3Pressed");
		Assert.Equal(3, Box().GetSize());
		Assert.Equal(2f, Play.Boxes()[0].transform.localScale.x);
	}

	[Fact]
	public void RemoveBoxDeletesTheSelectedWithParticles()
	{
		Play.Start("Editor");
		Place(0, 666, 461);
		Place(0, 512, 461);
		// Tapping box 1 makes it the box that RemoveBox deletes, leaving box 0.
		Tap(1);
		Call("RemoveBox");
		Assert.Single(Play.Boxes());
		Assert.True(Play.Get<ParticleSystem>("CubeLostParticles").isPlaying);
	}

	[Fact]
	public void UndoReturnsToTheCacheOrABlankScene()
	{
		Play.Start("Editor");
		Place(0, 666, 461);
		// With nothing cached, undo yields a scene with no boxes. After two more placements, undo
		// drops the size-1 box and keeps the size-0 one.
		Call("PerformUndo");
		Assert.Empty(Play.Boxes());
		Place(0, 666, 461);
		Place(1, 512, 461);
		Call("PerformUndo");
		Assert.Equal(0, Box().GetSize());
		Assert.Single(Play.Boxes());
	}

	[Fact]
	public void PhysicsDropsTheHalvesAndBackRestores()
	{
		Play.Start("Editor");
		Place(0, 666, 461);
		Call("SwitchPhysics");
		// Sixty frames of physics let the lower triangle fall below y 0. Switching back puts it at
		// 1.995 and keeps a single box.
		Play.Run("frames 60");
		Assert.True(Play.Boxes()[0].transform.FindChild("Hinge1").FindChild("Triangle1").position.y < 0);
		Call("SwitchPhysics");
		Assert.Single(Play.Boxes());
		Assert.Equal(1.995f, Play.Boxes()[0].transform.FindChild("Hinge1").FindChild("Triangle1").position.y, 3);
	}

	[Fact]
	public void ThreeDViewReflectsOrbitsAndCycles()
	{
		Play.Start("Editor");
		// With no boxes placed, switch3D leaves the flag off.
		Call("switch3D");
		Assert.False(Play.Get<GameEditorLogic>("GameLogic")._3Dactive);
		Place(0, 666, 461);
		Call("switch3D");
		// The 3D transition needs about 130 frames before the perspective camera, the extra box
		// copy and the spotlight are all in place.
		Play.Run("frames 130");
		Camera camera = Play.Get<Camera>("Main Camera");
		Assert.False(camera.orthographic);
		Assert.Equal(60f, camera.fieldOfView);
		Assert.Single(Engine.Roots, o => o.name == "qBox(Clone)(Clone)");
		Assert.True(Player.Find("Spotlight").activeSelf);
		// A 100 px upward drag followed by 60 frames of easing leaves the camera spin at 90
		// degrees on x.
		Play.Run("mouse 500 400", "down", "frames 1", "mouse 500 300", "frames 1", "up", "frames 60");
		Assert.Equal(90f, Player.Find("CameraSpin").transform.localEulerAngles.x, 1);
		Call("ChangeGrid");
		Assert.Equal("floor_2", Play.Get<MeshRenderer>("Parquet").sharedMaterial.name);
		// Each ChangeCubeMap call steps to the next skybox in this order, and fog is on only for
		// the black one.
		foreach (string cube in new[] { "matCubeOut", "matCubeNiagara", "matCubeWhite", "matCubeBlack", "matCubeHeroes" })
		{
			Call("ChangeCubeMap");
			Assert.Equal(cube, camera.GetComponent<Skybox>().material.name);
			Assert.Equal(cube == "matCubeBlack", RenderSettings.fog);
		}
		Call("switch3D");
		Play.Run("frames 130");
		Assert.True(camera.orthographic);
		// Leaving 3D removes the copy, and ChangeGrid then changes the play-area grid texture
		// instead of the parquet.
		Assert.DoesNotContain(Engine.Roots, o => o.name == "qBox(Clone)(Clone)");
		Call("ChangeGrid");
		Assert.Equal("grid_2", Play.Get<MeshRenderer>("PlayArea").sharedMaterial.mainTexture.name);
	}

	[Fact]
	public void ZoomEasesWithinItsLimitsAndMasksFollow()
	{
		Play.Start("Editor");
		Camera camera = Play.Get<Camera>("Main Camera");
		Call("ZoomIn");
		Play.Run("frames 30");
		// One zoom step ends at size 4 after 30 frames of easing. Three more steps stop at the
		// lower limit of 2.
		Assert.Equal(4f, camera.orthographicSize, 3);
		foreach (int i in Enumerable.Range(0, 3))
		{
			Call("ZoomIn");
			Play.Run("frames 30");
		}
		Assert.Equal(2f, camera.orthographicSize, 3);
		// Setting the scroll bar to 0 jumps to size 10 and scales the mask to match, and ZoomOut
		// then stays at that upper limit.
		Play.Run("call ZoomScroll UIScrollBar set_value 0", "frames 1");
		Assert.Equal(10f, camera.orthographicSize, 3);
		Assert.Equal(10f, Player.Find("UIMainMask").transform.localScale.x);
		Call("ZoomOut");
		Play.Run("frames 30");
		Assert.Equal(10f, camera.orthographicSize, 3);
	}

	[Fact]
	public void AGizmoGivenItsBoxStillTaps()
	{
		Play.Start("Editor");
		GameObject prefab = Play.Get<GameEditorLogic>("GameLogic").qboxInst;
		// The prefab is changed before Place, so the placed box is instantiated with gizmos whose
		// parentObject is the prefab itself.
		foreach (GizmoMoveController gizmo in prefab.GetComponentsInChildren<GizmoMoveController>())
			gizmo.parentObject = prefab;
		Place(0, 666, 461);
		Tap(0);
		Assert.False(GizmosShown(0));
	}

	[Fact]
	public void DraggingThePlayAreaPansTheCamera()
	{
		Play.Start("Editor");
		// The pointer moves +76.8 and -76.8 px, one unit each, and the camera moves to (-1, 1),
		// opposite the pointer.
		Play.Run("mouse 512 384", "send PlayArea OnMouseDown", "mouse 588.8 307.2", "send PlayArea OnMouseDrag");
		Near(new Vector3(-1f, 1f, -10f), Player.Find("Main Camera").transform.position);
		// Once released, the area does not pan while a box is being placed.
		Play.Run("send PlayArea OnMouseUp", "send \"UI Root/UIMain/AddBoxButton0\" OnPress true", "frames 2", "send PlayArea OnMouseDown", "mouse 400 300", "send PlayArea OnMouseDrag");
		// The camera position is unchanged, so the second drag had no effect while the add button
		// was held.
		Near(new Vector3(-1f, 1f, -10f), Player.Find("Main Camera").transform.position);
	}

	[Fact]
	public void MusicAndEffectsSwitch()
	{
		Play.Start("Editor");
		Call("SwitchMusic");
		// Music off stops the audio source and dims the button to red 0.3. FX off zeroes the
		// effect volume.
		Call("SwitchFX");
		Assert.False(Play.Get<AudioSource>("Music").isPlaying);
		Assert.Equal(0.3f, Play.Get<UIButtonColor>("MusicButton").defaultColor.r, 3);
		Assert.Equal(0f, Play.Get<GameEditorLogic>("GameLogic").fxVolume);
		Call("SwitchMusic");
		Assert.True(Play.Get<AudioSource>("Music").isPlaying);
	}

	[Fact]
	public void HelpPagesThenTheInterface()
	{
		Play.Start("Editor");
		Assert.Equal(1f, Player.Find("sp_11").transform.localScale.x);
		Call("HideHelp");
		// Each HideHelp call advances one help page by scaling the previous page to 0 and the next
		// to 1. The third call removes the help and slides the main panel in over 40 frames.
		Assert.Equal(new[] { 0f, 1f, 0f }, new[] { "sp_11", "sp_21", "sp_31" }.Select(s => Player.Find(s).transform.localScale.x));
		Call("HideHelp");
		Assert.Equal(1f, Player.Find("sp_31").transform.localScale.x);
		Call("HideHelp");
		Play.Run("frames 40");
		Assert.Null(GameObject.Find("UIHelp"));
		Assert.Equal(-409f, Play.Get<UISprite>("UIMain").leftAnchor.absolute);
	}

	[Fact]
	public void PanelsSlideAndSidePanelsTakeTurns()
	{
		Play.Start("Editor");
		Play.Run("call UILogic UILogic ShowInterface", "frames 40");
		// Anchor values are read after 40 frames so each slide has finished.
		Assert.Equal(-428f, Play.Get<UISprite>("UIZoom").bottomAnchor.absolute);
		Play.Run("call UILogic UILogic HideInterface", "frames 40");
		Assert.Equal(430f, Play.Get<UISprite>("UIMain").leftAnchor.absolute);
		Assert.Equal(-660f, Play.Get<UISprite>("UIZoom").bottomAnchor.absolute);
		Play.Run("call UILogic UILogic ShowStorage", "frames 40");
		Assert.Equal(380f, Play.Get<UISprite>("UIStorage").rightAnchor.absolute);
		Play.Run("call UILogic UILogic ShowInfo", "frames 40");
		// Showing info pushes storage out to -700, so only one side panel is shown at a time.
		Assert.Equal(380f, Play.Get<UISprite>("UIInfo").rightAnchor.absolute);
		Assert.Equal(-700f, Play.Get<UISprite>("UIStorage").rightAnchor.absolute);
		// With the 3D flag set, ShowStorage leaves storage hidden.
		Play.Get<GameEditorLogic>("GameLogic")._3Dactive = true;
		Play.Run("call UILogic UILogic ShowStorage", "frames 40");
		Assert.Equal(-700f, Play.Get<UISprite>("UIStorage").rightAnchor.absolute);
	}

	/// <summary>Saves the scene under a name through the confirm dialog.</summary>
	static void Save(string name, string button = "ConfirmButtonPressed")
	{
		// SaveModel only opens the confirm dialog. The second Run presses the chosen dialog
		// button.
		Play.Run("call FileName UILabel set_text " + name, "call GameLogic GameEditorLogic SaveModel", "frames 1");
		Play.Run("call \"UI Root/ModalDialog(Clone)\" UIModalDialogLogic " + button, "frames 1");
	}

	/// <summary>
	/// Finds the row whose UILabel text matches exactly and returns its parent object. First throws
	/// if no row matches.
	/// </summary>
	static GameObject Row(string label) { return Player.Find("GridMLP").GetComponentsInChildren<UILabel>().First(l => l.text == label).transform.parent.gameObject; }

	[Fact]
	public void SaveAsksThenWritesListsAndClears()
	{
		Play.Start("Editor");
		Place(2, 666, 461);
		Play.Run("call FileName UILabel set_text casa", "call GameLogic GameEditorLogic SaveModel", "frames 1");
		// Denying closes the dialog without writing a file. Confirming writes a JSON array whose
		// first entry keeps the scale of 2.
		Assert.Equal("¿Guardar este modelo?", Play.Get<UILabel>("UI Root/ModalDialog(Clone)/Label").text);
		Play.Run("call \"UI Root/ModalDialog(Clone)\" UIModalDialogLogic DenyButtonPressed", "frames 1");
		Assert.Null(GameObject.Find("ModalDialog(Clone)"));
		Assert.False(File.Exists(Path.Combine(Play.Data, "casa.txt")));
		Save("casa");
		Assert.Equal(2, SimpleJSON.JSON.Parse(File.ReadAllText(Path.Combine(Play.Data, "casa.txt")))[0]["scale"].AsInt);
		Assert.NotNull(Row("casa.txt"));
		// After a confirmed save, the scene is emptied, the file name is cleared and the row is
		// listed.
		Assert.Empty(Play.Boxes());
		Assert.Equal("", Play.Get<UILabel>("FileName").text);
	}

	[Fact]
	public void ARowOpensASavedOrAnIncludedModelCentred()
	{
		Play.Start("Editor");
		Place(1, 666, 461);
		Save("uno");
		Open("uno.txt");
		Assert.Equal(1, Box().GetSize());
		// The reopened size-1 box is centred at x -0.5, not at its saved position.
		Assert.Equal(-0.5f, Play.Boxes()[0].transform.position.x, 3);
		Open("Tower");
		Assert.Equal(3, Play.Boxes().Length);
		// Opening an included model replaces the saved one, giving three boxes.
		Assert.Equal(270f, Play.Boxes()[2].transform.FindChild("Hinge2").localEulerAngles.z, 2);
	}

	[Fact]
	public void DeleteButtonConfirmsThenDeletesFileAndRow()
	{
		Play.Start("Editor");
		Place(0, 666, 461);
		Save("borrar");
		// The row's delete button asks before acting, and only the dialog's confirm removes both
		// the file and its row.
		Engine.Send(Row("borrar.txt").transform.FindChild("DeleteButton").gameObject, "OnPress", true);
		Assert.Equal("¿Borrar borrar.txt", Play.Get<UILabel>("UI Root/ModalDialog(Clone)/Label").text);
		Play.Run("call \"UI Root/ModalDialog(Clone)\" UIModalDialogLogic ConfirmButtonPressed", "frames 1");
		Assert.False(File.Exists(Path.Combine(Play.Data, "borrar.txt")));
		Assert.DoesNotContain(Player.Find("GridMLP").GetComponentsInChildren<UILabel>(), l => l.text == "borrar.txt");
	}

	[Fact]
	public void FindCentresTheLastRowWithTheFirstLetter()
	{
		Play.Start("Editor");
		UICenterOnChild center = Play.Get<UICenterOnChild>("GridMLP");
		Call("OnFindText");
		// With an empty name nothing is centred. "tejado" centres Tower by its first letter "t".
		Assert.Null(center.centeredObject);
		Play.Run("call FileName UILabel set_text tejado");
		Call("OnFindText");
		Assert.Equal("Tower", center.centeredObject.transform.FindChild("Filename").GetComponent<UILabel>().text);
		// Centring moves the grid by the negated row position.
		Assert.Equal(-Row("Tower").transform.localPosition.x, center.transform.localPosition.x);
		Play.Run("call FileName UILabel set_text house");
		Call("OnFindText");
		Assert.Equal(-Row("House").transform.localPosition.x, center.transform.localPosition.x);
		// The two rows lie at different x positions, so the two centring checks cannot both pass
		// by chance.
		Assert.NotEqual(Row("House").transform.localPosition.x, Row("Tower").transform.localPosition.x);
	}

	[Fact]
	public void GoBackCachesAndTheEditorRestores()
	{
		Play.Start("Editor");
		Place(3, 666, 461);
		// GoBack loads Menu. Reloading the editor restores the size-3 box from the cached scene.
		Call("GoBack");
		Assert.Equal("Menu", Application.loadedLevelName);
		Play.Run("load Editor", "frames 2");
		Assert.Equal(3, Box().GetSize());
	}

	[Fact]
	public void CapturedTexturesListAndSurviveUndoSaveAndOpen()
	{
		Play.Start("Capture");
		// Capturing before loading the editor adds a captured texture as item #11, 360 px wide.
		Play.Run("call CaptureLogic CaptureLogic CapturePressed", "load Editor", "frames 2");
		UITexture item = Player.Find("ItemTexture(Clone)#11").GetComponent<UITexture>();
		Assert.Equal(360, item.mainTexture.width);
		Place(0, 666, 461);
		Play.Run("send ItemTexture(Clone)#11 OnPress true", "send ItemTexture(Clone)#11 OnPress false", "frames 1");
		Assert.Equal("empty1low", Box().GetSerializableData().material);
		Place(0, 512, 461);
		// The undo, save and open that follow must keep the captured materials.
		Call("PerformUndo");
		Save("foto");
		Open("foto.txt");
		Transform box = Play.Boxes()[0].transform;
		// " (Instance)" is stripped because Unity appends it to instanced material names, and the
		// two halves keep separate low and up materials.
		Assert.Equal("empty1low", box.FindChild("Hinge1").FindChild("Triangle1").renderer.sharedMaterial.name.Replace(" (Instance)", ""));
		Assert.Equal("empty1up", box.FindChild("Hinge2").FindChild("Triangle2").renderer.sharedMaterial.name.Replace(" (Instance)", ""));
	}
}

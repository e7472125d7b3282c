using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class RuleTests
{
	[Fact]
	public void HingeEasesToTheNearest45Degrees()
	{
		GameObject go = new GameObject("Hinge1");
		Hinge hinge = go.AddComponent<Hinge>();
		go.transform.localEulerAngles = new Vector3(0, 0, 100);
		hinge.FixRotation();
		Engine.Frames(30);
		Assert.Equal(90f, go.transform.localEulerAngles.z, 2);
		hinge.NextRotation(true);
		hinge.NextRotation(true);
		Engine.Frames(30);
		Assert.Equal(180f, go.transform.localEulerAngles.z, 2);
	}

	[Fact]
	public void PositionsSnapToTenths()
	{
		Assert.Equal(new Vector3(1.3f, -0.2f, 0f), Utils.NormalizePositionFifths(new Vector3(1.27f, -0.24f, 0.04f)));
	}
}

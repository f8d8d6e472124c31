using NSTRSS.GameLib;
using NSTRSS.RobotGraphic;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>A game's scene as the host fills it: a start point, three middle points, an end point, a fire and one robot.</summary>
internal class Match
{
	public readonly CLSGame Game;
	public readonly CLSIdentifyPoint Start = new CLSIdentifyPoint { PointType = IdentifyPointType.Start };
	public readonly CLSIdentifyPoint[] Middles =
	{
		new CLSIdentifyPoint { PointType = IdentifyPointType.Middle },
		new CLSIdentifyPoint { PointType = IdentifyPointType.Middle },
		new CLSIdentifyPoint { PointType = IdentifyPointType.Middle },
	};
	public readonly CLSIdentifyPoint End = new CLSIdentifyPoint { PointType = IdentifyPointType.End };
	public readonly CLSFire Fire = new CLSFire();
	public readonly CLSRobot Robot = new CLSRobot { Name = "robot1" };

	public Match(CLSGame game)
	{
		Game = game;
		game.Scene.AllSceneObjects.RenderObjects.Add(Start);
		game.Scene.AllSceneObjects.RenderObjects.AddRange(Middles);
		game.Scene.AllSceneObjects.RenderObjects.AddRange(new CLSRenderObject[] { End, Fire, Robot });
		game.Time.TimeState = enumTimeState.Run;
	}

	/// <summary>The clock runs on by the given time, then every middle point reports the robot's state there.</summary>
	public void Step(long milliseconds, ActionState middleState)
	{
		Game.Time.Advance(milliseconds);
		foreach (CLSIdentifyPoint point in Middles) point.ReportState(Robot, middleState);
	}
}

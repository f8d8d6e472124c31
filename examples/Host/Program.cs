// The shortest host for the rule plug-ins: it translates a robot's QBasic program with 002_QBTree, loads a
// rule, fills the game's scene and plays one scripted match through the host's stand-in (stubs/NSTRSS).
using System;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using NSTRSS.GameLib;
using NSTRSS.RobotGraphic;
using QBTree;

/// <summary>
/// Plays one scripted match and prints the clock, each robot's controller state and any change to
/// Result.rlt after every step.
/// </summary>
internal static class Program
{
	private static CLSGame m_Game;
	private static CLSRobot[] m_Robots;
	private static string m_Result = "";

	private static int Main(string[] args)
	{
		if (args.Length != 2)
		{
			Console.WriteLine("usage: Host.exe <rule assembly> <robot program .bas>");
			return 1;
		}
		string rulePath = Path.GetFullPath(args[0]);
		QBasic basic = new QBasic();
		basic.CodePath = Path.GetFullPath(args[1]);
		basic.Parse();
		Console.WriteLine("ReStr: " + basic.ReStr);
		// ReStr is "0" on success and holds the problem text otherwise; RePath is set only on
		// success.
		if (basic.ReStr != "0") return 1;
		Console.WriteLine("RePath: " + basic.RePath);
		Console.WriteLine(File.ReadAllText(basic.RePath));

		// The rule is bound late by the type name Rule.UserRule, so any rule assembly with that
		// class can be passed.
		dynamic rule = Assembly.LoadFrom(rulePath).CreateInstance("Rule.UserRule");
		m_Game = rule.CreateGame();
		Console.WriteLine("IsSetFinish: " + rule.IsSetFinish);
		Console.WriteLine("rule: " + m_Game.RuleMemo);
		Console.WriteLine("teams {0} x robots {1}; motors {2}, analog sensors {3}, digital sensors {4}, wheels {5}",
			m_Game.TeamsCount, m_Game.RobotsPerTeam, m_Game.MotorCount, m_Game.AnalogSensorCount, m_Game.DigitalSensorCount, m_Game.WheelCount);
		Console.WriteLine("Z motor {0} r/s, normal motor {1} r/s, wheel radius {2}, wheel width {3}, match time {4} ms",
			m_Game.ZMotorRoundPerSec, m_Game.NormalMotorRoundPerSec, m_Game.WheelRaidus, m_Game.WheelWidth, m_Game.Time.MatchTime);
		// The settings are printed before this check, so a rule that did not finish its setup
		// still shows what it set.
		if (!rule.IsSetFinish) return 1;

		CLSIdentifyPoint start = new CLSIdentifyPoint { PointType = IdentifyPointType.Start };
		CLSIdentifyPoint[] middles = new CLSIdentifyPoint[3];
		CLSIdentifyPoint end = new CLSIdentifyPoint { PointType = IdentifyPointType.End };
		CLSFire fire = new CLSFire();
		m_Game.Scene.AllSceneObjects.RenderObjects.Add(start);
		for (int i = 0; i < middles.Length; i++)
		{
			middles[i] = new CLSIdentifyPoint { PointType = IdentifyPointType.Middle };
			m_Game.Scene.AllSceneObjects.RenderObjects.Add(middles[i]);
		}
		m_Game.Scene.AllSceneObjects.RenderObjects.Add(end);
		m_Game.Scene.AllSceneObjects.RenderObjects.Add(fire);
		// One robot per seat, e.g. 1 team x 2 robots gives two robots.
		m_Robots = new CLSRobot[m_Game.TeamsCount * m_Game.RobotsPerTeam];
		for (int i = 0; i < m_Robots.Length; i++)
		{
			// Names are the program's file name plus a 1-based index, e.g. robot.bas gives robot1;
			// every robot runs the same translation.
			m_Robots[i] = new CLSRobot { Name = Path.GetFileNameWithoutExtension(args[1]) + (i + 1), ControlFile = basic.RePath };
			m_Game.Scene.AllSceneObjects.RenderObjects.Add(m_Robots[i]);
		}
		// Everything is in the scene before CreateEvent, after which the rule reacts to the
		// reports below until DeleteEvent.
		rule.CreateEvent();

		m_Game.Time.TimeState = enumTimeState.Run;
		After("the clock starts");
		foreach (CLSRobot robot in m_Robots) start.ReportState(robot, ActionState.Leaving);
		After("the robots leave the start point");
		// Only the first robot runs the track; the others only leave the start.
		CLSRobot runner = m_Robots[0];
		// A middle point reports Leaving while the robot is on the track and Entering while it is off it.
		string[] track = { "on", "on", "off", "off", "off", "back on" };
		foreach (string place in track)
		{
			// Six steps of 500 ms take 3000 ms; the three "off" steps in a row are what the 004
			// rule needs before its board shows a derailment.
			m_Game.Time.Advance(500);
			foreach (CLSIdentifyPoint middle in middles) middle.ReportState(runner, place == "off" ? ActionState.Entering : ActionState.Leaving);
			After(runner.Name + " moves 500 ms along the track, " + place + " it");
		}
		fire.PutOff(runner);
		After(runner.Name + " puts the fire out");
		end.ReportState(runner, ActionState.Arrived);
		After(runner.Name + " arrives at the end point");
		end.ReportState(runner, ActionState.Back);
		After(runner.Name + " is back at the end point");
		// A rule may already have ended the run at arrival; otherwise the rest of the match time
		// is played, e.g. 45000 - 3000 = 42000 ms.
		if (!m_Game.IsSimulationStopped)
		{
			m_Game.Time.Advance(m_Game.Time.MatchTime - m_Game.Time.GetTime());
			After("the clock runs on to the match time");
		}
		rule.DeleteEvent();
		return 0;
	}

	/// <summary>Lets Windows Forms handle its messages for a moment, then prints what stands after the step.</summary>
	private static void After(string step)
	{
		// About 200 ms of message handling, so forms the rule opens are updated before the state
		// is read.
		for (int i = 0; i < 20; i++)
		{
			Application.DoEvents();
			Thread.Sleep(10);
		}
		Console.Write("{0}: time {1} ms, clock {2}, run ended: {3}", step, m_Game.Time.GetTime(), m_Game.Time.TimeState, m_Game.IsSimulationStopped);
		foreach (CLSRobot robot in m_Robots) Console.Write(", {0} {1}", robot.Name, robot.Controller.IsClosed ? "closed" : "running");
		Console.WriteLine();
		// Read from the current folder; a file left from an earlier run is printed at the first
		// step because m_Result starts empty.
		string result = File.Exists("Result.rlt") ? File.ReadAllText("Result.rlt") : "";
		if (result != m_Result) Console.WriteLine("Result.rlt: " + result);
		m_Result = result;
	}
}

// Stand-in for the simulator host's game library (NSTRSS.GameLib). The host is a whole program and is
// not rebuilt here: this holds the members that the rule plug-ins call, keeps what each setter is given
// so that the host's side can read it, and gives the host's side its clock.
namespace NSTRSS.GameLib
{
	using System;
	using System.Collections.Generic;
	using NSTRSS.RobotGraphic;

	public delegate void TimeArravedHandle(object sender, EventArgs e);

	public enum enumTimeState { Run, Stop }

	public class CLSGame
	{
		public string RuleMemo;
		public int TeamsCount, RobotsPerTeam, MotorCount, AnalogSensorCount, DigitalSensorCount, WheelCount;
		public int ZMotorRoundPerSec, NormalMotorRoundPerSec;
		public float WheelRaidus, WheelWidth;
		/// <summary>Set by StopSimulation: the run has ended.</summary>
		public bool IsSimulationStopped;
		public readonly CLSTime Time = new CLSTime();
		public readonly CLSScene Scene = new CLSScene();

		public void SetRuleMemo(string memo) { RuleMemo = memo; }
		public void SetTeamsCount(int teams, int robotsPerTeam) { TeamsCount = teams; RobotsPerTeam = robotsPerTeam; }
		public void SetMotorCount(int count) { MotorCount = count; }
		public void SetAnalogSensorCount(int count) { AnalogSensorCount = count; }
		public void SetDigitalSensorCount(int count) { DigitalSensorCount = count; }
		public void SetWheelCount(int count) { WheelCount = count; }
		public void SetZMotorRoundPerSec(int rounds) { ZMotorRoundPerSec = rounds; }
		public void SetNormalMotorRoundPerSec(int rounds) { NormalMotorRoundPerSec = rounds; }
		public void SetWheelRaidus(float radius) { WheelRaidus = radius; }
		public void SetWheelWidth(float width) { WheelWidth = width; }
		public void SetMatchTime(long milliseconds) { Time.MatchTime = milliseconds; }

		public void StopSimulation()
		{
			Time.TimeState = enumTimeState.Stop;
			IsSimulationStopped = true;
		}
	}

	/// <summary>The match clock: it counts only while it runs, and the host advances it.</summary>
	public class CLSTime
	{
		/// <summary>180000 ms when a rule sets none.</summary>
		public long MatchTime = 180000L;
		public enumTimeState TimeState = enumTimeState.Stop;
		public event TimeArravedHandle TimeArraved;
		private long m_Time;

		public long GetTime() { return m_Time; }

		/// <summary>The host's tick: raises TimeArraved once, when the time reaches the match time.</summary>
		public void Advance(long milliseconds)
		{
			if (TimeState == enumTimeState.Stop) return;
			bool before = m_Time < MatchTime;
			m_Time += milliseconds;
			if (before && m_Time >= MatchTime && TimeArraved != null) TimeArraved(this, EventArgs.Empty);
		}
	}

	public class CLSScene
	{
		public readonly CLSSceneObjects AllSceneObjects = new CLSSceneObjects();
	}

	public class CLSSceneObjects
	{
		public readonly List<CLSRenderObject> RenderObjects = new List<CLSRenderObject>();
	}
}

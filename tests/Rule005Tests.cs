/*
 * Tests 005_Rule: an arrival at the end point closes the robot's controller and stops the clock,
 * while no state reported at the start point does either.
 */
extern alias Rule005;
using System;
using NSTRSS.GameLib;
using NSTRSS.RobotGraphic;
using Xunit;

public class Rule005Tests
{
	private readonly Rule005::Rule.UserRule m_Rule = new Rule005::Rule.UserRule();
	private readonly Match m_Match;

	public Rule005Tests()
	{
		m_Match = new Match(m_Rule.CreateGame());
		m_Rule.CreateEvent();
	}

	[Fact]
	public void ArrivalStopsTheRobotsAndTheClock()
	{
		m_Match.End.ReportState(m_Match.Robot, ActionState.Arrived);

		Assert.True(m_Match.Robot.Controller.IsClosed);
		Assert.Equal(enumTimeState.Stop, m_Match.Game.Time.TimeState);
	}

	[Fact]
	public void StatesAtTheStartChangeNothing()
	{
		// Goes through all five ActionState values.
		foreach (ActionState state in Enum.GetValues(typeof(ActionState)))
		{
			m_Match.Start.ReportState(m_Match.Robot, state);
		}

		Assert.False(m_Match.Robot.Controller.IsClosed);
		Assert.Equal(enumTimeState.Run, m_Match.Game.Time.TimeState);
	}
}

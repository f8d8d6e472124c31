/*
 * Tests 004_Rule. Derailments are counted from the middle points' reports and shown in label2 of
 * the frm_GameInfoBoard form. Time-up is also shown there, and run times are scored through
 * WriteResult and GetResult. Result.rlt is written beside the executable and removed in Dispose.
 */
extern alias Rule004;
using System;
using System.IO;
using System.Windows.Forms;
using NSTRSS.RobotGraphic;
using Xunit;
using UserRule = Rule004::Rule.UserRule;

public class Rule004Tests : IDisposable
{
	private readonly UserRule m_Rule = new UserRule();
	private readonly Match m_Match;
	// WriteResult(game, robot) writes Result.rlt beside the program.
	private readonly string m_Result = Path.Combine(Path.GetDirectoryName(Application.ExecutablePath), "Result.rlt");

	public Rule004Tests()
	{
		m_Match = new Match(m_Rule.CreateGame());
		m_Rule.CreateEvent();
	}

	public void Dispose()
	{
		File.Delete(m_Result);
	}

	/// <summary>
	/// Returns null while no board form is open, which is why the first check uses ?.
	/// </summary>
	private static Control BoardText()
	{
		foreach (Form form in Application.OpenForms)
		{
			if (form.Name == "frm_GameInfoBoard") return form.Controls["label2"];
		}
		return null;
	}

	[Fact]
	public void CountsDerailmentsOnTheBoardAndStopsWhenBack()
	{
		// Each Step makes all three middle points report. Three Entering steps in a row put the
		// warning on the board, and a fourth does not write it again after it is cleared. A single
		// Entering step between Leavings shows nothing, yet it still counts, so putting out the
		// fire reports 2 derailments.
		m_Match.Step(500, ActionState.Leaving);
		const string derailed = "脱离轨迹，不能按时返回！评测时候将被评为失败";
		m_Match.Step(500, ActionState.Entering);
		m_Match.Step(500, ActionState.Entering);
		Assert.NotEqual(derailed, BoardText()?.Text);
		m_Match.Step(500, ActionState.Entering);
		Assert.Equal(derailed, BoardText().Text);
		BoardText().Text = "";
		m_Match.Step(500, ActionState.Entering);
		Assert.Equal("", BoardText().Text);
		m_Match.Step(500, ActionState.Leaving);
		m_Match.Step(500, ActionState.Entering);
		Assert.Equal("", BoardText().Text);
		m_Match.Step(500, ActionState.Leaving);

		m_Match.Fire.PutOff(m_Match.Robot);
		Assert.Equal("此次运行,脱轨2次", BoardText().Text);
		BoardText().Text = "";
		// Back at the end point writes the count again and stops the simulation.
		m_Match.End.ReportState(m_Match.Robot, ActionState.Back);
		Assert.Equal("此次运行,脱轨2次", BoardText().Text);
		Assert.True(m_Match.Game.IsSimulationStopped);
	}

	[Fact]
	public void TimeUpShowsOnTheBoard()
	{
		// The clock starts at 0, so advancing by MatchTime (45000 ms for this rule) reaches it and
		// raises TimeArraved.
		m_Match.Game.Time.Advance(m_Match.Game.Time.MatchTime);

		Assert.Equal("已超出规定时间!", BoardText().Text);
	}

	/// <summary>
	/// A run of 9900 ms scores 100, 16000 ms scores 90, and 25000 ms scores 60.
	/// </summary>
	[Theory]
	[InlineData(9900, 100)]
	[InlineData(16000, 90)]
	[InlineData(25000, 60)]
	public void WriteResultScoresTheRunTime(long milliseconds, int score)
	{
		m_Match.Game.Time.Advance(milliseconds);
		m_Rule.WriteResult(m_Match.Game, m_Match.Robot);

		Assert.Equal(score, m_Rule.GetResult(m_Result, "robot1"));
	}

	[Fact]
	public void ResultFileKeepsOneScorePerPlayer()
	{
		string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".rlt");
		try
		{
			// Writing "a" again with true leaves its first score, 90, in place. An unknown player
			// reads as 0.
			m_Rule.WriteResult(file, "a", "90", false);
			m_Rule.WriteResult(file, "b", "60", false);
			m_Rule.WriteResult(file, "a", "70", true);

			Assert.Equal(new[] { 90, 60 }, m_Rule.GetResults(file));
			Assert.Equal(60, m_Rule.GetResult(file, "b"));
			Assert.Equal(0, m_Rule.GetResult(file, "c"));
		}
		finally
		{
			File.Delete(file);
		}
	}
}

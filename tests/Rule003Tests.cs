/*
 * Tests 003_Rule's handling of the end point. Each test starts with no Result.rlt in the current
 * folder, builds a Match and then calls CreateEvent. The results are read back by decrypting the
 * file with the rule's private static keys bytes, read as ASCII, and selecting the Player nodes.
 */
extern alias Rule003;
using System;
using System.IO;
using System.Reflection;
using System.Text;
using System.Xml;
using NSTRSS.GameLib;
using NSTRSS.RobotGraphic;
using Xunit;
using UserRule = Rule003::Rule.UserRule;

public class Rule003Tests : IDisposable
{
	// The rule writes Result.rlt in the current folder.
	private readonly string m_Result = Path.GetFullPath("Result.rlt");
	private readonly UserRule m_Rule = new UserRule();
	private readonly Match m_Match;

	public Rule003Tests()
	{
		// The rule appends to an existing Result.rlt, so a file left over from another test would
		// add Player nodes.
		File.Delete(m_Result);
		m_Match = new Match(m_Rule.CreateGame());
		m_Rule.CreateEvent();
	}

	public void Dispose()
	{
		File.Delete(m_Result);
	}

	private XmlNodeList Players()
	{
		// The key is a private field, so it is reached through reflection.
		string key = Encoding.ASCII.GetString((byte[])typeof(UserRule).GetField("keys", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null));
		XmlDocument doc = new XmlDocument();
		doc.LoadXml(Rule003::Rule.CLSDESCrypt.DesDecrypt(File.ReadAllText(m_Result), key));
		return doc.SelectNodes("/Result/Player");
	}

	[Fact]
	public void ArrivalStopsTheRobotsAndAddsTheirTimes()
	{
		// The clock runs for 12345 ms before the arrival, and this shows as 00:00:12:34: seconds
		// in the third field and hundredths in the last, with the remaining 5 ms dropped.
		m_Match.Game.Time.Advance(12345);
		m_Match.End.ReportState(m_Match.Robot, ActionState.Arrived);

		Assert.True(m_Match.Robot.Controller.IsClosed);
		Assert.Equal(enumTimeState.Stop, m_Match.Game.Time.TimeState);
		XmlNodeList players = Players();
		Assert.Equal(1, players.Count);
		Assert.Equal("robot1", players[0].Attributes["Name"].Value);
		Assert.Equal("00:00:12:34", players[0].Attributes["Time"].Value);

		// A second arrival appends a second Player rather than replacing the first.
		m_Match.End.ReportState(m_Match.Robot, ActionState.Arrived);
		Assert.Equal(2, Players().Count);
	}

	[Fact]
	public void OtherStatesAndArrivalAfterDeleteEventChangeNothing()
	{
		// Only Arrived acts. After DeleteEvent even Arrived leaves the controller, the clock and
		// the file as they were.
		foreach (ActionState state in new[] { ActionState.Inactive, ActionState.Entering, ActionState.Leaving, ActionState.Back })
		{
			m_Match.End.ReportState(m_Match.Robot, state);
		}
		m_Rule.DeleteEvent();
		m_Match.End.ReportState(m_Match.Robot, ActionState.Arrived);

		Assert.False(m_Match.Robot.Controller.IsClosed);
		Assert.Equal(enumTimeState.Run, m_Match.Game.Time.TimeState);
		Assert.False(File.Exists(m_Result));
	}
}

/*
 * Loads each rule assembly by name and checks two things. CreateGame must leave the rule's
 * settings in the game and mark the rule finished. CreateEvent called before CreateGame must leave
 * Owner null and IsSetFinish false.
 */
using System;
using NSTRSS.GameLib;
using Xunit;

public class RuleGameTests
{
	private static dynamic NewRule(string assembly)
	{
		// The true argument makes Type.GetType throw if the assembly or type cannot be found,
		// instead of returning null.
		return Activator.CreateInstance(Type.GetType("Rule.UserRule, " + assembly, true));
	}

	[Theory]
	[InlineData("001_Rule", "非常普通的规则，几乎没有什么限制与功能|1x1|5,8,8,5|0,0|0,0|180000")]
	[InlineData("003_Rule", "机器人到达终点以后，系统将自动停止计时，并将结果写入文件Result.rlt,如果下次仿真运行前不删除该文件(Result.rlt),则成绩将自动追加到该文件.该Result.rlt文件必须使用结果察看工具\"结果察看.exe\"察看.|1x1|4,4,0,4|4,50|0,0|180000")]
	[InlineData("004_Rule", "|1x1|4,5,5,4|4,50|2.25,0|45000")]
	[InlineData("005_Rule", "机器人到达终点以后，系统将自动停止计时|1x1|5,3,3,5|4,50|2.25,0|180000")]
	[InlineData("006_Rule", "|1x2|2,3,3,3|0,0|0,0|180000")]
	public void CreateGameHoldsTheRulesSettings(string assembly, string settings)
	{
		dynamic rule = NewRule(assembly);
		CLSGame game = rule.CreateGame();

		Assert.True(rule.IsSetFinish);
		Assert.Same(game, rule.Owner);
		// The settings are packed into one string, memo|teams x robots|motors, analog, digital,
		// wheels|Z and normal motor rounds|wheel radius, width|match time. For 006_Rule this gives
		// 1x2, one team of two robots.
		Assert.Equal(settings, string.Format("{0}|{1}x{2}|{3},{4},{5},{6}|{7},{8}|{9},{10}|{11}", game.RuleMemo,
			game.TeamsCount, game.RobotsPerTeam, game.MotorCount, game.AnalogSensorCount, game.DigitalSensorCount,
			game.WheelCount, game.ZMotorRoundPerSec, game.NormalMotorRoundPerSec, game.WheelRaidus, game.WheelWidth,
			game.Time.MatchTime));
	}

	[Theory]
	[InlineData("001_Rule")]
	[InlineData("003_Rule")]
	[InlineData("004_Rule")]
	[InlineData("005_Rule")]
	[InlineData("006_Rule")]
	public void CreateEventBeforeCreateGameChangesNothing(string assembly)
	{
		dynamic rule = NewRule(assembly);
		rule.CreateEvent();

		Assert.Null(rule.Owner);
		Assert.False(rule.IsSetFinish);
	}
}

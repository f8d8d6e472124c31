extern alias Rule001;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

public class Rule001Tests
{
	[Fact]
	public void TimeUpShowsTheNotice()
	{
		Rule001::Rule.UserRule rule = new Rule001::Rule.UserRule();
		Match match = new Match(rule.CreateGame());
		rule.CreateEvent();
		string shown = null;
		// The notice is modal: a timer on its message loop reads it (under Mono a form, its text in msgbox_text) and closes it.
		using (Timer timer = new Timer { Interval = 100 })
		{
			timer.Tick += delegate
			{
				Form notice = null;
				foreach (Form form in Application.OpenForms)
				{
					if (form.GetType().Name == "MessageBoxForm") notice = form;
				}
				if (notice == null) return;
				shown = (string)notice.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(notice);
				notice.Close();
			};
			timer.Start();
			match.Game.Time.Advance(match.Game.Time.MatchTime);
		}

		Assert.Equal("时间到!", shown);
	}
}

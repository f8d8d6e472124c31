namespace Rule
{
    using System.Windows.Forms;

    public class GameInfoBoard
    {
        public static void ShowInfoBoard(string s, double showTime)
        {
            frm_GameInfoBoard t = frm_GameInfoBoard.GetInstance();
            t.Top = (int)((Screen.PrimaryScreen.Bounds.Height - t.Height) * 0.5);
            t.Opacity = 100.0;
            t.Info = s;
            t.ShowTime = showTime;
            t.timer1.Enabled = true;
            t.TopMost = true;
            t.Visible = true;
            t.Show();
        }
    }
}

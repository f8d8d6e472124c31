/*
 * Shows a message on the shared fading info board, centred vertically and topmost, for the given
 * time.
 */
namespace Rule
{
    using System.Windows.Forms;

    public class GameInfoBoard
    {
        public static void ShowInfoBoard(string s, double showTime)
        {
            frm_GameInfoBoard board = frm_GameInfoBoard.GetInstance();
            board.Top = (int)((Screen.PrimaryScreen.Bounds.Height - board.Height) * 0.5);
            board.Opacity = 100.0;
            board.Info = s;
            board.ShowTime = showTime;
            // This is re-enabled for each message because the tick handler stops it once the board
            // has faded.
            board.timer1.Enabled = true;
            board.TopMost = true;
            board.Visible = true;
            board.Show();
        }
    }
}

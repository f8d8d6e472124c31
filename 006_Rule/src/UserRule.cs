using System.Runtime.InteropServices;
using NSTRSS.GameLib;

namespace Rule
{
	/// <summary>
	/// 1.创建比赛
	/// 2.落实比赛事件
	/// 3.删除比赛事件
	/// </summary>
	public class UserRule
	{
		#region 1.创建比赛成员变量
		/// <summary>
		/// 创建比赛
		/// </summary>
		/// <returns>比赛对象</returns>
		public CLSGame CreateGame()
        {
			// Cleared before building, so if any setup call below throws, IsSetFinish stays false
			// and callers can tell the game is incomplete.
			IsSetFinish = false;
            // Each call replaces Owner with a new game, so an earlier game is no longer held here.
            this.Owner = new CLSGame();//创建比赛
            this.Owner.SetTeamsCount(1, 2);//设置队列：队伍总数为1支，每支队伍2名选手
            this.Owner.SetMotorCount(2);//设置电机数：2个
            this.Owner.SetAnalogSensorCount(3);//设置模拟传感器数：3个
            this.Owner.SetDigitalSensorCount(3);//设置数字传感器数：3个
            this.Owner.SetWheelCount(3);//设置轮子数：3个
			// Set only after every count above has been applied.
			IsSetFinish = true;
			return Owner;
		}
		#endregion
		#region 2.落实比赛事件
		/// <summary>
		/// 落实比赛事件
		/// </summary>
		public void CreateEvent()
		{
		}
		#endregion
		#region 3.删除比赛事件
		/// <summary>
		/// 删除比赛事件
		/// </summary>
		public void DeleteEvent()
		{
		}
        #endregion
        #region 蜂鸣器

        //在别的程序中用windows的提示音
        [DllImport("User32.dll", EntryPoint = "MessageBeep")]
        private static extern bool MessageBeep(uint beepType);//蜂鸣器
        #endregion

        /// <summary>
        /// 比赛内容
        /// </summary>
        public CLSGame Owner = null;
		/// <summary>
		/// 比赛是否已经创建完毕
		/// </summary>
		public bool IsSetFinish = false;
		/// <summary>
		/// 事件方法
		/// </summary>
		public System.Collections.ArrayList EventList = null;
	}
}

using System;
using System.Collections;
using System.Windows.Forms;
using NSTRSS.GameLib;
using NSTRSS.RobotGraphic;

namespace Rule
{
	public class UserRule
	{
		public NSTRSS.GameLib.CLSGame Owner			= null;		//游戏所有者(必须定义)
		public bool IsSetFinish						= false;	//是否设置完成(必须定义)
		public System.Collections.ArrayList EventList= null;	//事件列表(建议定义)
		public UserRule()
		{
		}
		/// <summary>
		/// 创建一个游戏
		/// 1.实例化所有者
		/// 2.设定好比赛相关设定
		/// 3.实例化规则相关设定
		/// 4.IsSetFinish=true;
		/// </summary>
		/// <returns></returns>
		public NSTRSS.GameLib.CLSGame CreateGame()
		{
			// Cleared first so a call that fails partway leaves the game marked unfinished.
			IsSetFinish	= false;
			//创建
			Owner = new CLSGame();
			if(Owner==null)return null;
			//基本比赛设定
			//规则说明
			Owner.SetRuleMemo("非常普通的规则，几乎没有什么限制与功能");
			//队数,牌数限制
			Owner.SetTeamsCount(1,1);
			//电机,模拟,数字 传感器,轮子数量
			Owner.SetMotorCount(5);
			Owner.SetAnalogSensorCount(8);
			Owner.SetDigitalSensorCount(8);
			Owner.SetWheelCount(5);

			IsSetFinish = true;
			return Owner;
		}
		/// <summary>
		/// Does nothing before CreateGame sets Owner; each call adds one more time-up handler, and
		/// DeleteEvent takes one away.
		/// </summary>
		public void CreateEvent()
		{
			if(Owner!=null)
			{
				Owner.Time.TimeArraved	+= new NSTRSS.GameLib.TimeArravedHandle(Time_Arraved);
				for(int i=0;i<Owner.Scene.AllSceneObjects.RenderObjects.Count;i++)
				{
				}
			}
		}
		public void DeleteEvent()
		{
			if(Owner != null)
			{
				Owner.Time.TimeArraved	-= new NSTRSS.GameLib.TimeArravedHandle(Time_Arraved);
				for(int i=0;i<Owner.Scene.AllSceneObjects.RenderObjects.Count;i++)
				{
				}
			}
		}

		private void Time_Arraved(object sender, EventArgs e)
		{
			// Modal: the thread raising the event waits until the notice is closed.
			MessageBox.Show("时间到!");
		}
	}
}

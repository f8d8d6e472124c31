/*
 * Builds a one-team game with fixed robot hardware limits and links the scene's start and end
 * identify points to handlers, so that a robot arriving at the end point closes every robot's
 * controller and stops the game timer. CreateGame must run first, because CreateEvent and
 * DeleteEvent scan Owner's scene only when Owner is set. CreateEvent keeps the handler delegates
 * in fields, and DeleteEvent unsubscribes those same fields.
 */
using System.Collections;
using System.Runtime.InteropServices;
using NSTRSS.GameLib;
using NSTRSS.RobotGraphic;

namespace Rule
{
	public class UserRule
	{
		/// <summary>
		/// 构造完成的游戏
		/// </summary>
		public CLSGame Owner = null;
	
		/// <summary>
		/// 游戏构造是否完成
		/// </summary>
		public bool IsSetFinish = false;
		[ DllImport("User32.dll")]
		static extern bool MessageBeep(uint beepType);

	
		/// <summary>
		/// 构造一个游戏
		/// </summary>
		/// <returns>构造完成的游戏的指针</returns>
		public CLSGame CreateGame()
		{
		
			// IsSetFinish is cleared before the new game is built and set true only after every
			// setting is applied, so a caller that sees true gets a fully configured Owner.
			this.IsSetFinish = false;
			this.Owner = new CLSGame();
			this.Owner.SetRuleMemo("机器人到达终点以后，系统将自动停止计时");
			//球队的数目
			int teamcount = 1;
			// One team with one member per team.
			int sportserscount = 1;
			Owner.SetTeamsCount(teamcount, sportserscount);
			//机器人的最大电机块数
			Owner.SetMotorCount(5);
			//机器人的最大模拟传感器块数
			Owner.SetAnalogSensorCount(3);
			//机器人的最大数字传感器块数
			Owner.SetDigitalSensorCount(3);
			//机器人最大车轮数
			Owner.SetWheelCount(5);
			//Z传动轴电机转速(转/秒)
			Owner.SetZMotorRoundPerSec(4);
			//普通传动轴电机转速(转/秒)
			Owner.SetNormalMotorRoundPerSec(50);
			//车轮半径
			Owner.SetWheelRaidus(2.25f);
			//车轮宽度
			Owner.SetWheelWidth(0.0f);
			//将构造好的游戏返回
			this.IsSetFinish = true;
			return Owner;		
		}

		public ArrayList EventList = null;

		/// <summary>
		/// 建立事件与方法之间的联系
		/// </summary>
		public void CreateEvent()
		{
			if(Owner != null)
			{
				// Each start point gets StartLeaved and each end point gets StopArraved. Calling
				// this again without DeleteEvent subscribes the points a second time.
				for(int i=0;i<Owner.Scene.AllSceneObjects.RenderObjects.Count;i++)
				{
					if(Owner.Scene.AllSceneObjects.RenderObjects[i] is CLSIdentifyPoint)
					{
						if(((CLSIdentifyPoint)(Owner.Scene.AllSceneObjects.RenderObjects[i])).PointType == IdentifyPointType.Start)
						{
							StartLeaved = new IdentifyPointStateChangeHandler(StartPoint_Leaved);
							
							((CLSIdentifyPoint)(Owner.Scene.AllSceneObjects.RenderObjects[i])).OnIdentifyPointStateChange += StartLeaved;
						}
						else if(((CLSIdentifyPoint)(Owner.Scene.AllSceneObjects.RenderObjects[i])).PointType == IdentifyPointType.End)
						{
							StopArraved = new IdentifyPointStateChangeHandler(EndPoint_Arraved);
							((CLSIdentifyPoint)(Owner.Scene.AllSceneObjects.RenderObjects[i])).OnIdentifyPointStateChange += StopArraved;
						}
					}
				}
			}

		}

		/// <summary>
		/// Mirrors CreateEvent's scan and removes the stored delegates. If CreateEvent never ran,
		/// the fields are null and removing null leaves the events unchanged.
		/// </summary>
		public void DeleteEvent()
		{
			if(Owner != null)
			{
				for(int i=0;i<Owner.Scene.AllSceneObjects.RenderObjects.Count;i++)
				{
					if(Owner.Scene.AllSceneObjects.RenderObjects[i] is CLSIdentifyPoint)
					{
						if(((CLSIdentifyPoint)(Owner.Scene.AllSceneObjects.RenderObjects[i])).PointType == IdentifyPointType.Start)
						{
							(((CLSIdentifyPoint)(Owner.Scene.AllSceneObjects.RenderObjects[i]))).OnIdentifyPointStateChange -= StartLeaved;
						
						}
						else if(((CLSIdentifyPoint)(Owner.Scene.AllSceneObjects.RenderObjects[i])).PointType == IdentifyPointType.End)
						{
							((CLSIdentifyPoint)(Owner.Scene.AllSceneObjects.RenderObjects[i])).OnIdentifyPointStateChange -=  StopArraved;
						}
					}
				}
			}

		}

		

		#region 平面标号的状态
		//开始标号的状态
		private IdentifyPointStateChangeHandler StartLeaved = null;
		/// <summary>
		/// Every state, including Arrived, falls to a plain break, so leaving or reaching the start
		/// point has no effect.
		/// </summary>
		private void StartPoint_Leaved(CLSIdentifyPoint sender,object arriveObj,ActionState arriveObjState)
			{
				switch(arriveObjState)
				{
					case ActionState.Inactive:
						break;
					case ActionState.Entering:
						break;
					case ActionState.Leaving:
						break;
					case ActionState.Arrived:
						break;
					default:
						break;
				}
				return;	
			}

		//结束标号状态
		//车子到达结束标号时，车子结束
		private IdentifyPointStateChangeHandler StopArraved = null;
		/// <summary>
		/// Only the Arrived state acts. Inactive, Entering and Leaving return without touching the
		/// robots or the timer.
		/// </summary>
		private void EndPoint_Arraved(CLSIdentifyPoint sender,object arriveObj,ActionState arriveObjState)
		{
			switch(arriveObjState)
			{
				case ActionState.Arrived:
					// Closes every robot's controller, not only the one that arrived, and then
					// stops the clock, as the rule memo set in CreateGame describes.
					for(int i=0;i<Owner.Scene.AllSceneObjects.RenderObjects.Count;i++)
					{
						if(Owner.Scene.AllSceneObjects.RenderObjects[i] is CLSRobot)
						{
							((CLSRobot)Owner.Scene.AllSceneObjects.RenderObjects[i]).Controller.Close();
						}
					}
					Owner.Time.TimeState = enumTimeState.Stop;
					break;
				default:
					return;	
			}


		}
		#endregion
		
	}
}

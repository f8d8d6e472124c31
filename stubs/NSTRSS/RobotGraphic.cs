// Stand-in for the simulator host's scene objects (NSTRSS.RobotGraphic). The host is a whole program and
// is not rebuilt here: this holds the members that the rule plug-ins call, and one call each through which
// the host reports what happens in the scene.
namespace NSTRSS.RobotGraphic
{
	public delegate void IdentifyPointStateChangeHandler(CLSIdentifyPoint sender, object arriveObj, ActionState arriveObjState);

	public delegate void FirePutOffHandler(CLSFire fire, CLSRobot robot);

	public enum IdentifyPointType { Start, Middle, End }

	public enum ActionState { Inactive, Entering, Leaving, Arrived, Back }

	public class CLSRenderObject
	{
	}

	public class CLSIdentifyPoint : CLSRenderObject
	{
		public IdentifyPointType PointType;
		public bool IsActive;
		public event IdentifyPointStateChangeHandler OnIdentifyPointStateChange;

		/// <summary>The host reports a scene object's state at this point.</summary>
		public void ReportState(object arriveObj, ActionState state)
		{
			if (OnIdentifyPointStateChange != null) OnIdentifyPointStateChange(this, arriveObj, state);
		}
	}

	public class CLSRobot : CLSRenderObject
	{
		public string Name;
		public string ControlFile = string.Empty;
		public readonly CLSController Controller = new CLSController();
	}

	public class CLSController
	{
		public bool IsClosed;

		public void Close() { IsClosed = true; }
	}

	public class CLSFire : CLSRenderObject
	{
		public event FirePutOffHandler OnFirePutOff;

		/// <summary>The host reports the robot that put this fire out.</summary>
		public void PutOff(CLSRobot robot)
		{
			if (OnFirePutOff != null) OnFirePutOff(this, robot);
		}
	}
}
